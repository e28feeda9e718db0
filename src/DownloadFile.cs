/*
 * Describes one update archive: its URL, local target path, mandatory flag and a FileState that
 * the download and unzip code move forward. The constructor asks the server for the size. A size
 * of -1 sets SERVER_ERROR, 0 sets FILE_NOT_FOUND, and any size of 0 or more marks the internet as
 * reachable. Download hands the object to the server.
 */
using System;
using UnityEngine;

public class DownloadFile
{
	
	public String URL = "";
	public Int64 Size = 0;
	public bool IsMandatory = true;

	public FileState State = FileState.WAITING;

	public String TargetFile = "";
	
	public int UpdateVersion = -1;
	
	public long DecompressedSize = 0;
	
	public DownloadFile(String a_url, String a_targetFile, bool a_isMandatory)
	{
		State = FileState.WAITING;
		URL = a_url;
		IsMandatory = a_isMandatory;
		Size = UpdateHandler.Inst.Server.GetFileSize(URL);
		TargetFile = a_targetFile;
		
		if (Size == -1)
		{
			State = FileState.SERVER_ERROR;
		}

		if (Size == 0)
		{
			State = FileState.FILE_NOT_FOUND;
		}

		UpdateHandler.Inst.HasInternet = Size >= 0;
	}

	public void Download()
	{
		UpdateHandler.Inst.Server.Download(this);
	}

	public enum FileState
	{
		WAITING,
		DOWNLOADING,
		DOWNLOAD_READY,
		DOWNLOAD_ERROR,
		DECOMPRESSING,
		DECOMPRESS_READY,
		DECOMPRESS_ERROR,
		DONE,
		SERVER_ERROR,
		FILE_NOT_FOUND
	};
}
