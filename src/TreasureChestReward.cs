/*
 * Plays a treasure chest opening. On enable, it rolls six prizes from a pool chosen by the static
 * Type, lowers the music, blocks the main UI, and offers either a plain open or a rewarded ad for
 * double prizes. _state moves from WaitingForButtons through BeforeOpen and Opening to
 * RewardReady, driven by tween delays and by taps read in Update. A tap at RewardReady hands the
 * prizes to the multi-reward screen and deactivates the object, and OnDisable then undoes the
 * music and UI changes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class TreasureChestReward : MonoBehaviour {
    private enum State {
        WaitingForButtons,
        BeforeOpen,
        Opening,
        RewardReady,
    }

    public enum RewardType {
        DailyQuest,
        DiggingGame,
        Match3Game,
    }

    public GameObject X2Reward;
    public GameObject OpenButton;
    public GameObject ChestLid;
    public GameObject Chest;
    public Light ChestLight;
    public Rigidbody Lock;
    public SpriteRenderer Reward1;
    public SpriteRenderer Reward2;
    public SpriteRenderer Reward3;
    public GraphicRaycaster MainCanvas;
    public SpriteRenderer[] RewardIcons;
    public ParticleSystem ParticleSystem;
    public ParticleSystem ParticleSystemDust;
    public TextMeshPro Description;

    State _state;
    List<string> _rewards = new List<string>();

    /// <summary>
    /// Set by the caller before the chest is enabled; pickRewards reads it in OnEnable to choose
    /// the prize pool.
    /// </summary>
    internal static RewardType Type;

    /// <summary>
    /// Becomes true only when the rewarded ad pays out. It decides whether three or six prizes are
    /// shown and kept.
    /// </summary>
    bool ExtraRewardGranted = false;

    void OnEnable() {
        _state = State.WaitingForButtons;
        ExtraRewardGranted = false;
        OpenButton.SetActive(true);
        X2Reward.SetActive(true);
        // The swing, shakes and bobbing of an earlier opening stop before they start again.
        foreach (SpriteRenderer icon in RewardIcons) {
            icon.gameObject.SetActive(true);
            icon.transform.DOKill();
        }
        Chest.transform.DOKill();
        Vector3 endV = Chest.transform.eulerAngles;
        // The chest starts at -75 degrees yaw and swings to -105 and back every 5 seconds without
        // end, until the next OnEnable kills the tween.
        endV.y = -75;                
        Chest.transform.eulerAngles = endV;
        endV.y = -105;        
        Chest.transform.DORotate(endV,5.0f)
            .SetEase(Ease.InOutQuad)
            .SetLoops(-1, LoopType.Yoyo);

        pickRewards();
        Description.text = string.Empty;

        GlobalUICanvas.Inst.PanelIsOpen("treasurechest");

        SoundController.changeVolume("music", 0.2f * SettingsScreen.StoredMusicVolume, 1);
        blockUI(true);

        // With no rewarded ad ready, both buttons are hidden at once and the chest goes straight
        // to tap to open.
        if(!FGLEnhance.IsRewardedAdReady("NEUTRAL")) {
            setReadyToOpen();
        }
    }

    public void OnOpen() {
        Debug.Log("OPEN");

        Description.text = string.Empty;
        OpenButton.SetActive(false);
        X2Reward.SetActive(false);
        openChest();
    }

    public void On2X() {
        Debug.Log("2X");

        X2Reward.SetActive(false);
        OpenButton.SetActive(false);

        AdHandler.ShowRewardedAd("treasure_chest_x2", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    }

    void setReadyToOpen(float a_delay = 0)
    {
        X2Reward.SetActive(false);
        OpenButton.SetActive(false);

        DOVirtual.DelayedCall(a_delay, showTapToOpen);
    }

    void showTapToOpen()
    {
        // Appends rather than replaces, so a double-reward message set earlier stays above the
        // hint.
        Description.text += "\n\n" + Translations.translate("treasure_chest_tap_to_open");

        // wait for open
        _state = State.BeforeOpen;
    }

    void pickRewards() {
        List<string> rewards = null;

        switch(Type) {
            case RewardType.DailyQuest:
                rewards = getDailyQuestRewards();
                break;
            case RewardType.DiggingGame:
                rewards = getDiggingRewards();
                break;
            case RewardType.Match3Game:
                // Match-3 games draw from the same pool as digging.
                rewards = getDiggingRewards();
                break;
            default:
                rewards = getDailyQuestRewards();
                break;
        }

        var rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();

        // A new list each time, so a reopened chest rolls six prizes afresh.
        _rewards = new List<string>();
        for (int i = 0; i < 6; ++i) {
            // Each draw is with replacement, so prizes can repeat and entries listed more than
            // once weigh more. The full digging pool holds 16 entries, giving coins:20 a 3 in 16
            // chance per draw. RewardIcons needs at least six renderers.
            _rewards.Add(rewards[Random.Range(0, rewards.Count)]);
            RewardIcons[i].sprite = rewardParser.GetSpriteForReward(_rewards[i]);
        }
    }

    List<string> getDiggingRewards() {
        var rewards = new List<string>();

        // Listing coins:20 three times makes it three times as likely as coins:100.
        rewards.Add("coins:20");
        rewards.Add("coins:20");
        rewards.Add("coins:20");

        rewards.Add("coins:50");
        rewards.Add("coins:50");

        rewards.Add("coins:100");

        rewards.Add("item:ring_fire");
        rewards.Add("item:ring_water");
        rewards.Add("item:ring_earth");
        rewards.Add("item:ring_wind");

        // Energy prizes are left out once energy is unlimited. Element items appear only while
        // creature cards are unlocked.
        if (!Storage.HasUnlimitedEnergy) {
            rewards.Add("item:energy_50");
        }

        if(!CardsInfo.IsCreatureCardsLocked) {
            rewards.Add("item:element_air");
            rewards.Add("item:element_earth");
            rewards.Add("item:element_fire");
            rewards.Add("item:element_void");
            rewards.Add("item:element_water");
        }

        return rewards;
    }

    List<string> getDailyQuestRewards() {
        var rewards = new List<string>();

        // coins and coin potion

        rewards.Add("coins:100");
        rewards.Add("coins:150");
        rewards.Add("coins:200");
        rewards.Add("coins:250");
        rewards.Add("item:potion_coins");

        // 4 ring types

        rewards.Add("item:ring_fire");
        rewards.Add("item:ring_water");
        rewards.Add("item:ring_wind");
        rewards.Add("item:ring_earth");

        // Energy Potions and energy, only if energy not unlimited

        if (!Storage.HasUnlimitedEnergy) {
            rewards.Add("item:potion_energy");
            rewards.Add("item:energy_50");
            rewards.Add("item:energy_50");
            rewards.Add("item:energy_100");
        }

        // Egg, only if cards enabled and there is empty slot
        if (!CardsInfo.IsCreatureCardsLocked && CardsInfo.FreeSlotsAvailable) {
            rewards.Add("item:card_egg");
        }

        return rewards;
    }

    void Update() {
        // Only a new touch counts, so a finger still held from the opening tap does not close the
        // prizes unseen.
        if((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0)) {
            // Taps during WaitingForButtons or Opening are ignored.
            switch(_state) {
                case State.RewardReady:
                    if(!ExtraRewardGranted) {
                        // Without the ad bonus, only the first three prizes, the ones that rose
                        // out of the chest, are kept.
                        _rewards.RemoveRange(3, 3);
                    }

                    SceneController.Inst.showMultiRewardScreen(_rewards, RewardScreen.RewardSource.chest);
                    // Deactivating runs OnDisable, which restores the music and the main UI.
                    gameObject.SetActive(false);
                    break;

                case State.BeforeOpen:
                    OnOpen();
                    break;
            }
        }
    }

    void openChest() {
        _state = State.Opening;

        float chestShakeTime = 2.5f;

        SoundController.playSound("timpani_roll");

        // save original chest scale
        var chestScale = new Vector3(Chest.transform.localScale.x, Chest.transform.localScale.x, Chest.transform.localScale.x);

        // lid and bottom shake, bottom gets taller
        ChestLid.transform.DOShakePosition(chestShakeTime, new Vector3(0.02f, 0.02f, 0.02f), 50, 90, false, false);
        Chest.transform.DOShakePosition(chestShakeTime, 0.05f, 10, 90, false, false);
        Lock.transform.DOShakePosition(chestShakeTime - 0.5f, 0.03f, 30, 90, false, false);
        // Over the 2.5 second shake, the chest stretches to 4 high and 3 deep. At 2.0 seconds it
        // springs back to the saved uniform scale, built from its x scale alone, while the lid
        // flips open.
        Chest.transform.DOScale(new Vector3(chestScale.x, 4.0f, 3), chestShakeTime).SetEase(Ease.OutCirc);

        // lid opening, lock knocked
        ChestLid.transform.DOLocalRotate(new Vector3(0, 0, -150), 0.5f).SetDelay(chestShakeTime - 0.5f).SetEase(Ease.OutBounce);
        Chest.transform.DOScale(chestScale, 2).SetDelay(chestShakeTime - 0.5f).SetEase(Ease.OutElastic);

        ChestLight.DOIntensity(0, 6).SetEase(Ease.InQuad);

        // The lock is knocked and both particle systems start at 1.7 seconds, just before the lid
        // opens.
        DOVirtual.DelayedCall(chestShakeTime - 0.8f, knockLock);

        // start particles
        DOVirtual.DelayedCall(chestShakeTime - 0.8f, ParticleSystem.Play);

        DOVirtual.DelayedCall(chestShakeTime - 0.8f, ParticleSystemDust.Play);

        // reward bullshit
        tweenReward(RewardIcons[0], -2, chestShakeTime - 0.5f);
        tweenReward(RewardIcons[1], 0, chestShakeTime - 0.5f);
        tweenReward(RewardIcons[2], 2, chestShakeTime - 0.5f);
        // The bottom three prizes always rise. The top row, spread wider at x offsets of -2.5, 0
        // and 2.5, rises only after the ad bonus and is otherwise hidden.
        if (ExtraRewardGranted) {
            tweenReward(RewardIcons[3], -2.5f, chestShakeTime - 0.5f, true);
            tweenReward(RewardIcons[4], 0, chestShakeTime - 0.5f, true);
            tweenReward(RewardIcons[5], 2.5f, chestShakeTime - 0.5f, true);
        }else {
            RewardIcons[3].gameObject.SetActive(false);
            RewardIcons[4].gameObject.SetActive(false);
            RewardIcons[5].gameObject.SetActive(false);
        }


        // At 2.5 seconds, as the shake ends, the chest starts accepting the closing tap.
        DOVirtual.DelayedCall(chestShakeTime, onRewardAvailable);
    }

    void tweenReward(SpriteRenderer a_reward, float a_moveX, float a_delay, bool a_isTopRow = false) {
        var aimPos = a_reward.transform.localPosition;
        aimPos.x += a_moveX;
        aimPos.y += 3.4f;
        if(a_isTopRow) {
            aimPos.y += 2.6f;
        }

        // The scale is 3 divided by the sprite's current world width, applied to all axes; a
        // sprite 1.5 wide at this moment gets a scale of 2.
        float x = 3.0f / a_reward.bounds.size.x;
        var minV = new Vector3(x, x, x);
        a_reward.transform.localScale = minV;

        a_reward.transform.DOScaleY(a_reward.transform.localScale.x, 0.5f)
            .SetDelay(a_delay);

        // Each prize springs up 3.4 (6.0 for the top row) plus its x offset over one second. It
        // then bobs 0.5 higher and back every 2 seconds from a random start 0.8 to 1.2 seconds
        // later, so the icons drift out of step.
        a_reward.transform.DOLocalMove(aimPos, 1)
            .SetDelay(a_delay)
            .SetEase(Ease.OutElastic);

        a_reward.transform.DOLocalMoveY(aimPos.y + 0.5f, 2)
            .SetDelay(Random.Range(a_delay + 0.8f, a_delay + 1.2f))
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
    }

    void onRewardAvailable() {
        _state = State.RewardReady;
        Description.text += "\n" + Translations.translate("treasure_chest_tap_to_close");
    }

    void knockLock() {
        // Handing the lock to physics lets a force of 100 along negative z knock it loose.
        Lock.isKinematic = false;
        Lock.AddForceAtPosition(Vector3.forward * -100, new Vector3(0, 0.5f, 0.1f));
    }

    void blockUI(bool a_block) {
        // Disabling the main canvas's raycaster stops its UI from taking clicks while the chest is
        // shown.
        MainCanvas.enabled = !a_block;
    }

    private void OnDisable() {
        GlobalUICanvas.Inst.PanelIsClosed("treasurechest");
        SoundController.changeVolume("music", SettingsScreen.StoredMusicVolume, 2);
        blockUI(false);
    }

    void OnRewardFail() {

    }

    void OnRewardGranted() {
        ExtraRewardGranted = true;
        Description.text = Translations.translate("treasure_chest_double_reward");
        // The 2 second delay leaves the double reward text alone on screen before the tap to open
        // hint is appended.
        setReadyToOpen(2);
    }
}
