/*
 * Drives one hidden-object round from start to the level-end screen. Start reads
 * CoreGameData.CurrentScene, where -2 and -3 mark a daily quest and an egg hunt. It then builds
 * DifficultySettings, initialises the scene, item panel and rings, shows tutorials and the intro,
 * and registers for pause events. During play, the scene reports finds and misses through
 * itemFound and errorTouch, which feed the bonus meter, the ring tutorial and the rapid-tap
 * penalty. LevelDone locks the scene, records the play and shows fireworks, and the end screen
 * leads back to the map. The static Inst and the paused property are shared with other screens.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityStandardAssets.ImageEffects;

public class HiddenObjectGame : MonoBehaviour
{

    public GameObject Fireworks;
    public ItemsPanelController itemsPanelController;
    public Scene scene;
    public Bonus bonus;
    public NoiseAndScratches noiseScreen;
    public Image clock;
    public GameObject pauseScreen;
    public GameRingPanelController ringController;
    public LevelEndScreenController LevelEndScreenController;
    public Intro Intro;
    public GameObject FireTutorialFinger;

    private DifficultySettings _difficultySettings;
    /// <summary>
    /// Misses counted in the current window; the count resets once more than 3 seconds have passed
    /// since the first miss.
    /// </summary>
    private int _errorTouches = 0;

    private float passedTime = 0;
    private float _timeSinceFirstErrorTouch = 0f;
    private float availableTime = 180;
    /// <summary>
    /// Id of the bonus element tapped this round, passed to the end screen; it stays empty if none
    /// was tapped.
    /// </summary>
    internal string element_id_found = string.Empty;
    private bool _paused = false;

    /// <summary>
    /// Delayed call that opens the end screen automatically; it is kept so that an earlier tap can
    /// cancel it.
    /// </summary>
    private Tween _showLevelEndScreenControllerTween;

    public static HiddenObjectGame Inst;

    /// <summary>
    /// While true, GameRingPanelController ignores every ring except the fire ring.
    /// </summary>
    internal bool OnlyAllowFireRing;
    internal bool _isDailyQuest;
    internal bool _isEggQuest;

    void Start()
    {
        Inst = this;
        SoftKeys.BackButtonCallback = onPause;
        GameController.Init();
        Storage.ScenesStarted++;
        CoreGameData.LastGameWasWon = false;
        FireTutorialFinger.SetActive(false);

        // -1 means no scene was chosen, so the first scene is used.
        if (CoreGameData.CurrentScene == -1)
        {
            CoreGameData.CurrentScene = 0;
        }

        _isDailyQuest = (CoreGameData.CurrentScene == -2);
        _isEggQuest = (CoreGameData.CurrentScene == -3);

        // Skipping the core game counts the round as won without playing it and returns straight
        // to the map; quest rounds add no scene play.
        if (CoreGameData.SkipCoreGame)
        {
            CoreGameData.LastGameWasWon = true;
            if (!_isDailyQuest && !_isEggQuest)
            {
                addPlay();
            }
            SceneManager.LoadScene("map");
            return;
        }

        // Quests pick a random portal; the sentinel value is restored in backToMap.
        if (_isDailyQuest || _isEggQuest)
        {
            CoreGameData.CurrentScene = Random.Range(0, Portal.PORTALS_PER_LAND);
        }

        _difficultySettings = new DifficultySettings(CoreGameData.CurrentScene, Storage.CurrentLand, _isDailyQuest, _isEggQuest);

        int landNum = Storage.CurrentLand;
        // Quests also draw a set other than the current land's; the setCount guard keeps the loop
        // from spinning when the current set is the only one.
        if (_isEggQuest || _isDailyQuest)
        {
            if (Storage.setCount > 1)
            {
                while (landNum == Storage.CurrentLand)
                {
                    landNum = Random.Range(0, Storage.setCount);
                }
            }
        }
        
        // Must run after DifficultySettings is built, since it takes that object's play mode,
        // difficulty and item count.
        scene.Init(CoreGameData.CurrentScene, landNum, this, _difficultySettings.playMode, _difficultySettings.difficulty, _difficultySettings.ItemsToSearch);
        itemsPanelController.Init(_difficultySettings.searchMode);
        ringController.Init();

        // Tutorials depend on how many rounds have been started, counting this one: the first
        // round, the second, and every round from the sixth on. When a popup is shown,
        // IgnoreNextClick stops the tap that dismisses it from counting as a scene click.
        if (Storage.ScenesStarted == 1)
        {
            if (TutorialPopup.Inst.show("tutorial_first_game"))
            {
                scene.IgnoreNextClick = true;
            }
        }
        else if (Storage.ScenesStarted == 2)
        {
            if (TutorialPopup.Inst.show("tutorial_game_second_play"))
            {
                scene.IgnoreNextClick = true;
            }
        }
        else if (Storage.ScenesStarted >= 6)
        {
            if (TutorialPopup.Inst.show("tutorial_ingame_zoom"))
            {
                scene.IgnoreNextClick = true;
            }
        }

        if (_isDailyQuest)
        {
            Track.Event("start_daily_quest_portal", new Dictionary<string, object> { { "portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene } });
        }
        else if(_isEggQuest)
        {
            Track.Event("start_egg_quest_portal", new Dictionary<string, object> { { "portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene } });
        } 
        else
        {
            Track.Event("start_portal", new Dictionary<string, object>
            {
                {"portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene },
                {"rewards_left", Storage.getPortalRewards(CoreGameData.CurrentScene).Count }
            });
        }

        SettingsScreen.Event_SetPause += SetPause;

        // Builds the intro's optional special line. For example, shadow search in mirror mode
        // gives the two translated labels joined by ", " and uppercased, while image search in
        // normal mode leaves it empty and the intro hides the line.
        string specialModes = string.Empty;

        switch (_difficultySettings.searchMode)
        {
            case SearchMode.words:
                specialModes += Translations.translate("play_mode_words");
                break;
            case SearchMode.shadows:
                specialModes += Translations.translate("play_mode_shadow");
                break;
        }

        if (_difficultySettings.playMode == PlayMode.mirror)
        {
            if(specialModes != string.Empty)
            {
                specialModes += ", ";
            }
            specialModes += Translations.translate("play_mode_mirrored");
        }

        specialModes = specialModes.ToUpper();

        // Quests replace the portal-number title.
        string title = Translations.translate("ho_intro_portal", new string[] { Portal.RealPortalNumber(CoreGameData.CurrentScene).ToString() });
        if (_isEggQuest)
        {
            title = Translations.translate("egg_quest_title");
        }
        else if (_isDailyQuest)
        {
            title = Translations.translate("daily_quest_title");
        }

        Intro.Show(title, 
            Translations.translate("ho_intro_items", new string[] { _difficultySettings.ItemsToSearch.ToString() }),
            specialModes == string.Empty ? string.Empty : Translations.translate("ho_intro_special", new string[] { specialModes }));
    }

    private void SetPause(bool a_state)
    {
        paused = a_state;
    }

    void Update()
    {
        // The error-window timer only runs after the first miss.
        if (_errorTouches > 0)
        {
            _timeSinceFirstErrorTouch += Time.deltaTime;
        }

        if (scene.locked)
        {
            // After a win, a tap while the fireworks play opens the end screen early.
            if (Fireworks.activeSelf == true)
            {
                if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                {
                    showLevelEndScreenController();
                }
            }
        }
    }

    /// <summary>
    /// The first find made while the ring tutorial is still unshown starts it. The popup is marked
    /// as shown, a fire ring is given if none is owned so the tutorial can be completed, and clicks
    /// are limited to the fire ring until it is tapped.
    /// </summary>
    internal void itemFound(Item a_item)
    {
        itemsPanelController.RemoveItem(a_item.id);
        bonus.itemFound();

        SoundController.playSound("correct", 1, -1.0f, 0.0f, 0.0f, 1.0f);

        string ringItem = "ring_fire";        
        if(!Storage.hasTutorialBeenShown("tutorial_game_ring"))
        {
            TutorialPopupSmall.Inst.show("tutorial_game_ring", 0.0f, false, true);
            Storage.tutorialShown("tutorial_game_ring");
            OnlyAllowFireRing = true;
            FireTutorialFinger.SetActive(true);

            if(!Storage.HasInventoryItem(ringItem))
            {
                Storage.AddInventoryItem(ringItem);
                ringController.updateRings();
            }
            ringController.HighLight(ringItem);
        }
    }

    internal void errorTouch()
    {
        Camera.main.DOShakePosition(0.1f, 0.1f, 50);
        _errorTouches++;

        // The window check runs after the increment, so a miss more than 3 seconds after the first
        // one resets the count to 0 and starts the next window.
        if(_timeSinceFirstErrorTouch > 3.0f)
        {
            _errorTouches = 0;
            _timeSinceFirstErrorTouch = 0.0f;
        }

        // Volume grows with the count: the first miss plays at 0.4 and the fourth at 1.0.
        SoundController.playSound("error", 1, -1.0f, 0.0f, 0.0f, 0.2f + (_errorTouches / 5.0f));

        // Five misses within one window trigger the penalty, which locks the scene for 5 seconds.
        if (_errorTouches >= 5)
        {
            showErrorMessage();
            SoundController.playSound("portalbreak", 1, -1.0f, 0.0f, 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// level_plays adds one because addPlay has not run yet at this point. The lock and
    /// IgnoreNextClick keep further taps out of the scene. The end screen opens after 4 seconds or
    /// on the next tap, whichever comes first.
    /// </summary>
    public void LevelDone()
    {
        if (_isDailyQuest)
        {
            Track.Event("win_daily_quest_portal", new Dictionary<string, object> { { "portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene } });
        }
        else
        {
            Track.Event("win_portal", new Dictionary<string, object>
            {
                {"portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene },
                {"level_plays", Storage.getScenePlays(CoreGameData.CurrentScene) + 1 }
            });
        }
        scene.locked = true;

        CoreGameData.LastGameWasWon = true;
        bonus.Running = false;
        scene.IgnoreNextClick = true;

        Fireworks.SetActive(true);
        _showLevelEndScreenControllerTween = DOVirtual.DelayedCall(4.0f, showLevelEndScreenController);

        addPlay();

        SoundController.changeVolume("music", 0.0f, 2.0f);
        SoundController.playSound("win", 1, -1.0f, 0.0f, 0.0f, 1.0f);
    }

    private void showLevelEndScreenController()
    {
        // Kills the pending automatic call so the end screen is not shown again after an early
        // tap.
        if (_showLevelEndScreenControllerTween != null)
        {
            _showLevelEndScreenControllerTween.Kill();
        }
        LevelEndScreenController.show(bonus.CoinsWon, element_id_found, backToMap, this);
    }

    /// <summary>
    /// Stars are compared before and after recording the play so the map can tell whether this play
    /// earned a new star; quest rounds record no play.
    /// </summary>
    private void addPlay()
    {
        int stars = Storage.getStarsForPortal(CoreGameData.CurrentScene);
        if (!_isDailyQuest && !_isEggQuest)
        {
            Storage.addScenePlay(CoreGameData.CurrentScene);
        }
        int newStars = Storage.getStarsForPortal(CoreGameData.CurrentScene);

        CoreGameData.StarAdded = !(stars == newStars);
    }

    /// <summary>
    /// Restores the quest sentinel that Start overwrote, so the map sees which kind of round just
    /// ended.
    /// </summary>
    public void backToMap()
    {
        if (_isDailyQuest)
        {
            CoreGameData.CurrentScene = -2;
        }
        
        if(_isEggQuest)
        {
            CoreGameData.CurrentScene = -3;
        }

        SceneManager.LoadScene("map");
    }

    private void showErrorMessage()
    {
        // Shows a noise overlay and a 4.5-second popup, and keeps the scene locked until
        // removeErrorMessage runs 5 seconds later.
        noiseScreen.enabled = true;
        TutorialPopupSmall.Inst.show("game_too_fast_tapping", 4.5f, false, true);
        scene.locked = true;
        DOVirtual.DelayedCall(5.0f, removeErrorMessage);
    }

    private void removeErrorMessage()
    {
        noiseScreen.enabled = false;
        scene.locked = false;
    }

    public void onBackButton()
    {
        if (_isDailyQuest)
        {
            Track.Event("quit_daily_quest_portal", new Dictionary<string, object> { { "portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene } });
        }
        else
        {
            Track.Event("quit_portal", new Dictionary<string, object>
            {
                {"portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene },
                {"difficulty", _difficultySettings.difficulty },
                {"playmode", _difficultySettings.playMode  },
                {"searchmode", _difficultySettings.searchMode }
            });
        }
        // Unpausing first puts Time.timeScale back to 1 before the map loads.
        paused = false;
        SoundController.playSound("click", 1, -1.0f, 0.0f, 0.0f, 1.0f);
        backToMap();
    }

    public void onContinue()
    {
        SoundController.playSound("click", 1, -1.0f, 0.0f, 0.0f, 1.0f);
        paused = false;
        // Keeps the tap on the continue button from reaching the scene.
        scene.IgnoreNextClick = true;
        pauseScreen.GetComponent<PopupEffect>().disable();
    }

    public void onPause()
    {
        SoundController.playSound("click", 1, -1.0f, 0.0f, 0.0f, 1.0f);
        pauseScreen.SetActive(true);
        Scene.Inst.IgnoreNextClick = true;
        paused = true;
    }

    /// <summary>
    /// Pausing also locks the scene and sets Time.timeScale to 0, which stops frame-time updates
    /// such as the bonus drain; unpausing reverses both.
    /// </summary>
    public bool paused
    {
        get { return _paused; }
        set
        {
            _paused = value;
            scene.locked = value;
            if (_paused)
            {
                Time.timeScale = 0.0f;
            }
            else
            {
                Time.timeScale = 1.0f;
            }
        }
    }

    /// <summary>
    /// Land and scene as two-digit numbers; e.g. land 3, scene 7 gives "03-07".
    /// </summary>
    public static string lastPlayedString
    {
        get
        {
            return Storage.CurrentLand.ToString("D2") + "-" + CoreGameData.CurrentScene.ToString("D2");
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event no longer calls into a destroyed game.
        SettingsScreen.Event_SetPause -= SetPause;
    }
}
