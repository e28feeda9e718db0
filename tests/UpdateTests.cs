/*
 * Runs the update scene against local HTTP servers and checks the installed land folders, the
 * cancel popup texts and the errors it ends in. One server is python3's static file server over a
 * folder, and another is an HttpListener whose first download of land1.zip stalls. A third case
 * uses a port nobody listens on, and a fourth serves a land1.zip that is not a zip. A last test
 * calls DiskUtils directly to check how the temp folder is merged into the data folder. freePort
 * supplies each port, and serve returns only once its port accepts connections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Assets.SimpleLocalization.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class UpdateTests
    {
        private static int freePort()
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped at once so
            // the returned number can be bound by a server.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The stand-in content server: a plain static file server on this machine.</summary>
        private static Process serve(string a_folder, out string a_url)
        {
            int port = freePort();
            a_url = "http://127.0.0.1:" + port + "/";
            Process server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory " + a_folder) { RedirectStandardError = true, RedirectStandardOutput = true });
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            // Polls every 50 ms for up to 10 seconds; the first successful connect returns the
            // process, and after the deadline the exception filter no longer matches, so the
            // SocketException reaches the test.
            while (true)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    {
                        return server;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < end)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        [Fact]
        public void UpdateInstallsTheStarterPackAndTheServersLandsThenStarts()
        {
            using (Process server = serve(Path.Combine(AppContext.BaseDirectory, "ContentServer"), out string url))
            {
                try
                {
                    // Play.Start returns the data folder that the update installs into.
                    string data = Play.Start("update", url);
                    Play.Until(() => SceneManager.GetActiveScene().name == "map");
                    Assert.True(File.Exists(Path.Combine(data, "land0", "scene19.txt")));
                    Assert.True(File.Exists(Path.Combine(data, "land1", "scene19.txt")));
                    Assert.False(Directory.Exists(Path.Combine(data, "temp")));
                    // Two Storage writes are expected here, against one when decompression fails.
                    Assert.Equal(2, Storage.setCount);
                    Assert.True(Play.Logged("StartScreen"));
                    Play.NoExceptions();
                }
                finally
                {
                    // Disposing a Process does not end it, so the server is killed explicitly.
                    server.Kill();
                }
            }
        }

        /// <summary>
        /// A content server whose first download of land1.zip stalls after its first bytes until
        /// a_stall is set; later downloads run at once.
        /// </summary>
        private static HttpListener serveStalling(ManualResetEventSlim a_stall, out string a_url)
        {
            byte[] zip = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ContentServer", "land1.zip"));
            a_url = "http://127.0.0.1:" + freePort() + "/";
            HttpListener server = new HttpListener();
            server.Prefixes.Add(a_url);
            server.Start();
            // Counts GET requests across the handler tasks; Interlocked keeps the count exact when
            // requests overlap.
            int downloads = 0;
            // Accepts requests on a background task and handles each one on its own task, so a
            // stalled download does not block later ones.
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    HttpListenerContext context = server.GetContext();
                    Task.Run(() =>
                    {
                        // Errors while answering, such as the client dropping a cancelled
                        // download, are ignored.
                        try
                        {
                            HttpListenerResponse response = context.Response;
                            // Only /land1.zip is served; any other path gets a 404.
                            if (context.Request.Url.AbsolutePath != "/land1.zip")
                            {
                                response.StatusCode = 404;
                            }
                            else if (context.Request.HttpMethod == "GET")
                            {
                                // The full length is announced before any bytes are sent, so the
                                // client knows the total while the body is held back.
                                response.ContentLength64 = zip.Length;
                                // For a 5000-byte zip, the first GET writes bytes 0 to 999, waits
                                // up to 20 seconds for a_stall, then writes the other 4000; later
                                // GETs have start 0, so Wait(0) returns at once and the whole file
                                // is written. The zip must be longer than 1000 bytes.
                                int start = Interlocked.Increment(ref downloads) == 1 ? 1000 : 0;
                                response.OutputStream.Write(zip, 0, start);
                                response.OutputStream.Flush();
                                a_stall.Wait(start > 0 ? 20000 : 0);
                                response.OutputStream.Write(zip, start, zip.Length - start);
                            }
                            else
                            {
                                // Requests other than GET, such as HEAD, get only the length.
                                response.ContentLength64 = zip.Length;
                            }
                            response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            });
            return server;
        }

        [Fact]
        public void CancelStopsTheDownloadAndBackInstallsTheLand()
        {
            ManualResetEventSlim stall = new ManualResetEventSlim();
            using (HttpListener server = serveStalling(stall, out string url))
            {
                try
                {
                    string data = Play.Start("update", url);
                    // Progress above zero means the first 1000 bytes arrived and the download is
                    // now stalled.
                    Play.Until(() => UpdateHandler.Inst.Progress[0] > 0);
                    Play.Click("UpdateCanvas/CancelButton");
                    Assert.Equal(Translations.translate("update_cancel_UserCancelAllow"), Play.Find<CancelHandler>().Text.text);
                    // Cancelling must not leave a partial zip in the data folder.
                    Assert.False(File.Exists(Path.Combine(data, "land1.zip")));

                    // Back restarts the download; this second GET is not stalled, so the land
                    // installs.
                    Play.Click("UpdateCanvas/CancelPopup/BackButton");
                    Play.Until(() => SceneManager.GetActiveScene().name == "map");
                    Assert.True(File.Exists(Path.Combine(data, "land1", "scene19.txt")));
                    Assert.False(File.Exists(Path.Combine(data, "land1.zip")));
                    Play.NoExceptions();
                }
                finally
                {
                    // Releasing the stall frees a handler still blocked on its first download
                    // before the listener stops.
                    stall.Set();
                    server.Stop();
                }
            }
        }

        [Fact]
        public void UnreachableServerOffersToPlayOn()
        {
            // The port was free a moment ago and nothing listens on it, so the connection fails.
            Play.Start("update", "http://127.0.0.1:" + freePort() + "/");
            CancelHandler cancel = Play.Find<CancelHandler>();
            Assert.NotNull(cancel);
            Assert.Equal(Translations.translate("update_cancel_ConnectivityErrorAllow"), cancel.Text.text);
            Assert.False(UpdateHandler.Inst.HasInternet);
            // Skip leads on to the map without installing anything.
            Play.Click("UpdateCanvas/CancelPopup/SkipButton");
            Play.Run(0.1f);
            Assert.Equal("map", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void BrokenZipEndsInDecompressError()
        {
            // A unique temp folder holding a land1.zip that contains plain text.
            string folder = Path.Combine(Path.GetTempPath(), "served-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "land1.zip"), "not a zip");
            using (Process server = serve(folder, out string url))
            {
                try
                {
                    Play.Start("update", url);
                    Play.Until(() => Play.Find<CancelHandler>() != null);
                    Assert.Equal(DownloadFile.FileState.DECOMPRESS_ERROR, UpdateHandler.Inst.File.State);
                    // The progress label must not show any text starting with update_progress_.
                    Assert.DoesNotContain("update_progress_", UpdateHandler.Inst.ProgressText.text);
                    Assert.Equal(1, Storage.setCount);
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        [Fact]
        public void SlipstreamMovesNestedFoldersOverExistingFiles()
        {
            // Starting the game sets up the data folder, and DiskUtils.Init is called before
            // TempPath is used.
            string data = Play.Start("start");
            DiskUtils.Init();
            Directory.CreateDirectory(Path.Combine(data, "land1", "deep"));
            File.WriteAllText(Path.Combine(data, "land1", "deep", "a.txt"), "old");
            File.WriteAllText(Path.Combine(data, "land1", "kept.txt"), "kept");
            Directory.CreateDirectory(Path.Combine(DiskUtils.TempPath, "land1", "deep", "deeper"));
            File.WriteAllText(Path.Combine(DiskUtils.TempPath, "land1", "deep", "a.txt"), "new");
            File.WriteAllText(Path.Combine(DiskUtils.TempPath, "land1", "deep", "deeper", "b.txt"), "b");

            // The merge must overwrite a.txt, add b.txt, leave kept.txt untouched and remove the
            // temp folder.
            Assert.True(DiskUtils.SlipstreamTempFolderToDataFolder());
            Assert.Equal("new", File.ReadAllText(Path.Combine(data, "land1", "deep", "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(data, "land1", "deep", "deeper", "b.txt")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(data, "land1", "kept.txt")));
            Assert.False(Directory.Exists(DiskUtils.TempPath));
        }
    }
}
