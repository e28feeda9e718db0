/*
 * Runs the digging minigame. It fills the grid with DigTile cells, fixes in advance which
 * opened-cell counts reveal a key, a chest or a monster, and ends the round once both win items or
 * the monster turn up. Start must call showTiles before setSpecialTurns, since the turn numbers
 * are drawn from the tileCount that the cells raise in Init. Each opened cell calls OpenTile,
 * which maps the running open count to a reward letter. Win and Lose then show a banner after a
 * delay and go to the map or the retry popup.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DiggingGame : MonoBehaviour
{
    public GameObject DigTilePrefab;
    public Transform Content;
    public ParticleSystem ParticleSystem;
    public ParticleSystem ParticleSystemFound;
    public FionaPopup FionaPopup;

    public GameObject RetryPopup;
    public Sprite BannerImageShovel;
    public Sprite BannerImageChest;
    public Sprite BannerImageMonster;
    public Canvas CanvasOverlay;
    public GameObject Banner;

    private int _xTiles;
    private int _yTiles;
    private int _nativeTileSize;
    [HideInInspector] public int tileCount = 0;
    /// <summary>
    /// Counts cells dug down to zero; OpenTile compares this count against _specialTurns.
    /// </summary>
    private int _openedTiles = 0;
    /// <summary>
    /// Three letters in the order their items are found: K for key, C for chest, M for monster.
    /// </summary>
    private string _rewards;
    private int _winItemsCollected = 0;
    private bool _oneTileOpened = false;
    [HideInInspector] public bool IsGameOver;

    /// <summary>
    /// Sorted open counts at which a reward appears; entry i yields the letter at _rewards[i].
    /// </summary>
    List<int> _specialTurns = new List<int>();

    // Start is called before the first frame update
    void Start()
    {
        bool firstTime = !Storage.hasTutorialBeenShown("dig_tutorial");
        CoreGameData.CurrentScene = -4;
        FionaPopup.Init(isTransition: false);
        // Blocks taps until IntroDone runs at the end of the intro banner.
        IsGameOver = true;
        showTiles();
        bool win = Random.value > 0.5f;
        if (firstTime)
        {
            // The first play, while the tutorial is still unseen, is always a win.
            win = true;
        }
        setRewards(win);
        setSpecialTurns(_rewards.Length);
        Debug.Log("Tile Count: " + tileCount);
        Debug.Log("Rewards: " + _rewards);
        Debug.Log("---------------------");
        if (firstTime)
        {
            TutorialPopup.Inst.show("dig_tutorial", onStart, false);
        }
        else
        {
            onStart();
        }
    }

    void onStart() 
    {
        DoBanner(Translations.translate("dig_intro_upper"), Translations.translate("dig_intro_lower"), BannerImageShovel, IntroDone);
    }

    public void IntroDone() 
    {
        IsGameOver = false;
    }

    public void DoBanner(string a_upperText, string a_lowerText, Sprite a_sprite, System.Action a_callback) 
    {
        GameObject banner = Instantiate(Banner, CanvasOverlay.transform);
        Banner b = banner.GetComponent<Banner>();
        b.Show(a_upperText, a_lowerText, a_sprite, a_callback);
    }

    void setRewards(bool a_win)
    {
        List<string> configs = new List<string>();
        if (a_win)
        {
            // Winning orders put key and chest before the monster, so the second win item ends the
            // round first. Losing orders reach the monster before the second win item.
            configs.Add("KCM");configs.Add("CKM");
        }
        else 
        {
            configs.Add("MCK");configs.Add("CMK");configs.Add("KMC");
        }
        _rewards = configs[Random.Range(0, configs.Count)];
    }

    void setSpecialTurns(int a_amount)
    {
        while (_specialTurns.Count != a_amount)
        {
            // Integer Random.Range excludes the upper bound, so turns lie from 2 to tileCount - 1
            // and the first opened cell never holds a reward. The loop ends only once a_amount
            // distinct values exist, which needs tileCount of at least 2 + a_amount.
            int r = Random.Range(2, tileCount);
            if (!_specialTurns.Contains(r))
            {
                _specialTurns.Add(r);
            }
        }
        // Sorting makes the earliest turn take the first letter of _rewards.
        _specialTurns.Sort();
        string s = string.Empty;
        foreach(int turn in _specialTurns)
        {
            s += turn + " ";
        }
        Debug.Log("Special Turns: " + s);
    }

    void showTiles()
    {
        _nativeTileSize = Mathf.RoundToInt(Content.GetComponent<GridLayoutGroup>().cellSize.x);
        _xTiles = Mathf.RoundToInt(Content.GetComponent<RectTransform>().rect.width / _nativeTileSize);
        _yTiles = Mathf.RoundToInt(Content.GetComponent<RectTransform>().rect.height / _nativeTileSize);

        // Builds _yTiles + 1 rows; DigTile treats the row past the last one as fixed ground.
        for (int y = 0; y < _yTiles +1; y++)
        {
            for (int x = 0; x < _xTiles; x++)
            {
                GameObject go = Instantiate(DigTilePrefab, Content);
                DigTile tile = go.GetComponent<DigTile>();
                tile.DiggingGame = this;
                tile.Position = new Vector2(x, y);
                tile.Size = new Vector2(_xTiles, _yTiles);
                tile.Init();
            }
        }
    }

    internal void DoParticles(Vector3 position)
    {
        ParticleSystem.transform.position = position;
        ParticleSystem.Play();
    }

    internal void DoFoundParticles(Vector3 position)
    {
        ParticleSystemFound.transform.position = position;
        ParticleSystemFound.Play();
    }

    internal string OpenTile()
    {
        _openedTiles++;
        _oneTileOpened = true;
        Debug.Log("Opened tiles: " + _openedTiles);
        string reward = string.Empty;
        // Example: with _specialTurns 4, 9, 12 and _rewards KCM, the 4th opened cell yields K. The
        // 9th yields C, the second win item, which calls Win. The 12th is never reached because
        // IsGameOver now blocks taps.
        int index = _specialTurns.IndexOf(_openedTiles);
        if (index != -1) 
        {
            reward = _rewards.Substring(index, 1);
        }
        Debug.Log("Reward: " + reward);
        if (reward == "M") 
        {
            IsGameOver = true;
            Lose();
        }
        if (reward == "K" || reward == "C")
        {
            _winItemsCollected++;
            if (_winItemsCollected == 2) 
            {
                IsGameOver = true;
                Win();
            }
        }
        return reward;
    }

    private void Win()
    {
        SceneController.rewardOnLoadMap = "item:treasure_chest";
        TreasureChestReward.Type = TreasureChestReward.RewardType.DiggingGame;
        track("win");
        DOVirtual.DelayedCall(2f, () => { DoBanner(Translations.translate("dig_win_upper"), Translations.translate("dig_win_lower"), BannerImageChest, () => { SceneManager.LoadScene("map"); }); });
    }

    private void Lose()
    {
        track("lose");
        DOVirtual.DelayedCall(2f, () => { DoBanner(Translations.translate("dig_lose_upper"), Translations.translate("dig_lose_lower"), BannerImageMonster, showRetryMessage); });
    }

    public void OnExit()
    {
        track("quit");
        SceneManager.LoadScene("map");
    }

    private void showRetryMessage()
    {
        RetryPopup.SetActive(true);
    }

    public void track(string a_result)
    {
        // LastDig is recorded only once the player has dug at least one cell open.
        if (_oneTileOpened)
        {
            PlayerPrefs.SetInt("LastDig", Storage.ScenesStarted);
        }
		string eventName = "digging_game";
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("result", a_result);
		Track.Event(eventName, param);
    }
}
