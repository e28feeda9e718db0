/*
 * Keeps the disk paths the updater uses and moves extracted content into place. Init must run
 * first, because it sets PersistentDataPath and TempPath, the temp folder inside it. Unzip marks a
 * download as decompressing and runs UnzipProcess on a new thread. That thread recreates the temp
 * folder, extracts into it and sets the file's state. SlipstreamTempFolderToDataFolder then moves
 * the temp tree over the data folder and removes the temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;



public class DiskUtils
{
	public static String PersistentDataPath;
	public static String TempPath;
	
	
	public static void Init()
	{
		DiskUtils.PersistentDataPath = Application.persistentDataPath + "/";
		DiskUtils.TempPath = DiskUtils.PersistentDataPath + "temp";

	}

	/// <summary>
	/// Walks the source tree with an explicit stack instead of recursion. Each popped pair creates
	/// its target folder, moves its files over any same-named ones and pushes its subfolders with
	/// matching target paths. For example, temp/a/b.txt ends up at target/a/b.txt. The emptied
	/// source tree is deleted at the end.
	/// </summary>
	public static void MoveDirectory(string source, string target) {
		var stack = new Stack<Folders>();
		stack.Push(new Folders(source, target));

		while (stack.Count > 0)
		{
			var folders = stack.Pop();
			Directory.CreateDirectory(folders.Target);
			foreach (var file in Directory.GetFiles(folders.Source, "*.*"))
			{
				string targetFile = Path.Combine(folders.Target, Path.GetFileName(file));
				if (File.Exists(targetFile)) File.Delete(targetFile);
				File.Move(file, targetFile);
			}

			foreach (var folder in Directory.GetDirectories(folders.Source))
			{
				stack.Push(new Folders(folder, Path.Combine(folders.Target, Path.GetFileName(folder))));
			}
		}
		Directory.Delete(source, true);
	}

	public static bool SlipstreamTempFolderToDataFolder() {

		bool success = true;


		String tempPath = DiskUtils.TempPath;
		String persistentPath = DiskUtils.PersistentDataPath;
		
		try {
			MoveDirectory(tempPath, persistentPath);

			
		} catch(System.IO.IOException e) {
			
			Debug.Log("slipstreamTempFolder error: " + e.Message);
			
			UpdateHandler.Inst.TrackUpdate(false, "Slipstream error: " + e.Message);
			
			success = false;
		}

		// Runs whether or not the move threw, so a partly moved temp tree is not left behind.
		removeTempFolder();

		return success;
		
	}
	

	public static void Unzip(DownloadFile a_downloadFile)
	{
		a_downloadFile.State = DownloadFile.FileState.DECOMPRESSING;

		//call on thread
		ParameterizedThreadStart param = new ParameterizedThreadStart(UnzipProcess);
		Thread thread = new Thread(param);

		thread.Start(a_downloadFile);
	}


	private static void UnzipProcess(System.Object a_downloadFile)
	{
		DownloadFile downloadFile = (DownloadFile) a_downloadFile;

		CleanTempFolder();

		string targetFile = downloadFile.TargetFile;
		Debug.Log("UNZIP: " + targetFile);

		int[] bytes = new int[1];
		int returnValue;

		//decompress
		FileInfo fi = new FileInfo(targetFile);
		downloadFile.DecompressedSize = fi.Length;

		returnValue = lzip.decompress_File(targetFile, TempPath, bytes, null, UpdateHandler.Inst.Progress);

		// The archive is deleted before the return value is checked, so a failed extraction also
		// discards the download.
		File.Delete(targetFile);
		
		if(returnValue == 1)
		{
			downloadFile.State = DownloadFile.FileState.DECOMPRESS_READY;
		}
		else
		{
			downloadFile.State = DownloadFile.FileState.DECOMPRESS_ERROR;
		}
	}

	private static void removeTempFolder()
	{
		if (Directory.Exists(TempPath))
		{
			Directory.Delete(TempPath, true);
		}

	}


	public static void CleanTempFolder()
	{
		//Delete then create temp-folder
		if (Directory.Exists(TempPath))
		{
			Directory.Delete(TempPath, true);
		}
		
		Directory.CreateDirectory(TempPath);
	}





	public class Folders
	{
		public Folders(string source, string target)
		{
			Source = source;
			Target = target;
		}

		public string Source { get; private set; }
		public string Target { get; private set; }
	}
}
