/*
 * Installs the bundled starter pack. CopyStarterPack reads StarterPack.zip from streaming assets
 * through WWW and writes it to the persistent data folder. It returns that path, or the string
 * "error" when the read fails. Extract then clears the temp folder, decompresses the copy into it
 * and slipstreams the temp tree into the data folder. It returns true only when both the
 * extraction and the move succeed.
 */
using System.IO;
using UnityEngine;

public class StarterPack : MonoBehaviour
{
	public static bool Extract()
	{
		Debug.Log("Trying to extract starter pack...");

		string zipFilePath = CopyStarterPack();

		if (zipFilePath == "error")
		{
			Debug.Log("Error while copying starterpack.zip");
			return false;
		}

		Debug.Log("Successfully copied.");

		

		int[] bytes = new int[1];

		DiskUtils.CleanTempFolder();
		
		int returnValue =	lzip.decompress_File(zipFilePath, DiskUtils.TempPath, UpdateHandler.Inst.Progress, null, bytes);

		bool success = returnValue == 1;


		if (success)
		{
			Debug.Log("Starterpack successfully extracted.");
			
			if (DiskUtils.SlipstreamTempFolderToDataFolder())
			{
				Debug.Log("slipstream of starterpack successfull");
			}
			else
			{
				Debug.Log("Error while slipstreaming staterpack.");
				success = false;
			}
		}
		
		// The copied zip is deleted whether or not extraction succeeded.
		File.Delete(zipFilePath);
		
		return success;

	}



	static string CopyStarterPack()
	{
		string basePath = Application.streamingAssetsPath + "/StarterPack.zip";
		string targetPath = Application.persistentDataPath + "/StarterPack.zip";

		
		//delete any remainings
		if (File.Exists(targetPath))
		{
			File.Delete(targetPath);
		}

		WWW www = new WWW(basePath);

		while (!www.isDone)
		{
		}


		if (!string.IsNullOrEmpty(www.error)) {
			targetPath = "error";
		} else {
			File.WriteAllBytes(targetPath, www.bytes);
		}


		
		www.Dispose();
		www = null;

		return targetPath;
	}
}
