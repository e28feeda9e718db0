using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// The content server, over HTTP.
/// </summary>
public class UpdateServer
{
    private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    private CancellationTokenSource _cancel;
    private Task _download;

    /// <summary>
    /// The file's size; -1 when the server can't be reached, 0 when the file isn't there.
    /// </summary>
    public long GetFileSize(string a_url)
    {
        try
        {
            using (HttpResponseMessage response = _client.Send(new HttpRequestMessage(HttpMethod.Head, a_url)))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return 0;
                }
                if (!response.IsSuccessStatusCode)
                {
                    return -1;
                }
                long? length = response.Content.Headers.ContentLength;
                return length.HasValue && length.Value > 0 ? length.Value : 1;
            }
        }
        catch (Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Downloads on a worker into the file's target, moving its State from DOWNLOADING to
    /// DOWNLOAD_READY or DOWNLOAD_ERROR; the bytes received go to the update's Progress. A cancelled
    /// download leaves no file.
    /// </summary>
    public void Download(DownloadFile a_file)
    {
        a_file.State = DownloadFile.FileState.DOWNLOADING;
        int[] progress = UpdateHandler.Inst.Progress;
        _cancel = new CancellationTokenSource();
        CancellationToken cancel = _cancel.Token;
        _download = Task.Run(() =>
        {
            try
            {
                using (Stream source = _client.GetStreamAsync(a_file.URL, cancel).GetAwaiter().GetResult())
                using (FileStream target = File.Create(a_file.TargetFile))
                {
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = source.ReadAsync(buffer, 0, buffer.Length, cancel).GetAwaiter().GetResult()) > 0)
                    {
                        target.Write(buffer, 0, read);
                        progress[0] += read;
                    }
                }
                a_file.State = DownloadFile.FileState.DOWNLOAD_READY;
            }
            catch (Exception)
            {
                a_file.State = DownloadFile.FileState.DOWNLOAD_ERROR;
                if (cancel.IsCancellationRequested)
                {
                    File.Delete(a_file.TargetFile);
                }
            }
        });
    }

    /// <summary>
    /// Stops the download and waits until its worker has closed and removed the file.
    /// </summary>
    public void Cancel()
    {
        _cancel.Cancel();
        _download.Wait();
    }
}
