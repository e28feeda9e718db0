// Replacement for the native zip plugin (lzip, its old API), handing on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>
    /// Unzips a_zipArchive into a_outPath, overwriting files. a_progress[0] counts the files
    /// written and a_proc[0] the bytes. Returns 1 on success, -1 when the archive can't be read,
    /// -2 when a file can't be written.
    /// </summary>
    public static int decompress_File(string a_zipArchive, string a_outPath, int[] a_progress, byte[] a_fileBuffer = null, int[] a_proc = null)
    {
        ZipArchive archive;
        try
        {
            archive = ZipFile.OpenRead(a_zipArchive);
        }
        catch (Exception)
        {
            return -1;
        }
        using (archive)
        {
            try
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(a_outPath, entry.FullName);
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                    if (a_progress != null && a_progress.Length > 0)
                    {
                        a_progress[0]++;
                    }
                    if (a_proc != null && a_proc.Length > 0)
                    {
                        a_proc[0] += (int)entry.Length;
                    }
                }
            }
            catch (Exception)
            {
                return -2;
            }
        }
        return 1;
    }
}
