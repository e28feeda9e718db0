/*
 * Brings the installed content up to date, one land at a time, before the start scene loads. Start
 * installs the starter pack when no land folder exists, then nextLand asks for the zip of the
 * first uninstalled land. Update polls that file's state each frame: it unzips a finished
 * download, then moves the unpacked content into the data folder before asking for the next land.
 * A missing file means all lands are in, so Skip starts the game. Any error calls stop, which sets
 * _stopped so Update stops polling and shows the cancel handler.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The update scene: installs the starter pack on a first start, then downloads, unzips and
/// slipstreams each next land the content server has, until it has no more; then the game starts.
/// </summary>
public class UpdateHandler : MonoBehaviour
{
    public static UpdateHandler Inst;

    public CancelHandler CancelHandler;
    public TextMeshProUGUI ProgressText;
    /// <summary>
    /// The content server's address, ending in '/'.
    /// </summary>
    public string ServerUrl = string.Empty;

    internal int[] Progress = new int[1];
    internal UpdateServer Server = new UpdateServer();
    internal bool HasInternet;
    internal DownloadFile File;

    private bool _stopped;

    void Start()
    {
        Inst = this;
        GameController.Init();
        if (Storage.setCount == 0 && !StarterPack.Extract())
        {
            stop(CancelHandler.CancelState.NoStarterPackBlock);
            return;
        }
        nextLand();
    }

    private void nextLand()
    {
        // setCount counts land folders from land 0 up to the first gap, so after each install it
        // names the next land to fetch; with lands 0 and 1 present it gives land 2.
        int land = Storage.setCount;
        Progress[0] = 0;
        // The land the player is on is mandatory: its failures give the blocking cancel states,
        // and other lands give the states that allow going on.
        File = new DownloadFile(ServerUrl + "land" + land + ".zip", DiskUtils.PersistentDataPath + "land" + land + ".zip", land == Storage.CurrentLand);
        switch (File.State)
        {
            case DownloadFile.FileState.FILE_NOT_FOUND:
                TrackUpdate(true, "content up to date with " + land + " lands");
                Skip();
                break;
            case DownloadFile.FileState.SERVER_ERROR:
                TrackUpdate(false, "server not reached: " + File.URL);
                stop(connectivityError());
                break;
            default:
                File.Download();
                break;
        }
    }

    void Update()
    {
        if (File == null || _stopped)
        {
            return;
        }
        ProgressText.text = Translations.translate("update_progress_" + File.State, new string[] { string.Empty + Progress[0] });
        switch (File.State)
        {
            case DownloadFile.FileState.DOWNLOAD_READY:
                Progress[0] = 0;
                DiskUtils.Unzip(File);
                break;
            case DownloadFile.FileState.DECOMPRESS_READY:
                // Set before slipstreaming so later frames do not enter this case again for the
                // same file.
                File.State = DownloadFile.FileState.DONE;
                if (DiskUtils.SlipstreamTempFolderToDataFolder())
                {
                    TrackUpdate(true, "installed " + File.URL);
                    nextLand();
                }
                else
                {
                    stop(connectivityError());
                }
                break;
            case DownloadFile.FileState.DOWNLOAD_ERROR:
            case DownloadFile.FileState.DECOMPRESS_ERROR:
                TrackUpdate(false, File.State + " " + File.URL);
                stop(connectivityError());
                break;
        }
    }

    private CancelHandler.CancelState connectivityError()
    {
        return File.IsMandatory ? CancelHandler.CancelState.ConnectivityErrorBlock : CancelHandler.CancelState.ConnectivityErrorAllow;
    }

    private void stop(CancelHandler.CancelState a_state)
    {
        _stopped = true;
        CancelHandler.Show(this, a_state);
    }

    /// <summary>
    /// The cancel button, while a land downloads: the download stops and its file goes.
    /// </summary>
    public void Cancel()
    {
        if (File != null && File.State == DownloadFile.FileState.DOWNLOADING)
        {
            Server.Cancel();
            stop(File.IsMandatory ? CancelHandler.CancelState.UserCancelBlock : CancelHandler.CancelState.UserCancelAllow);
        }
    }

    /// <summary>
    /// Goes on to the game with the content installed so far.
    /// </summary>
    public void Skip()
    {
        // Keeps Update from acting on the file while the start scene loads.
        _stopped = true;
        SceneManager.LoadScene("start");
    }

    internal void TrackUpdate(bool a_success, string a_message)
    {
        Track.Event("content_update", new Dictionary<string, object> { { "success", a_success }, { "message", a_message } });
    }
}
