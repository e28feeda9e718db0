/*
 * Fills a progress screen with current/total counts for the present land and for all lands, and
 * folds the all-lands figures into one weighted completion fraction shown on a fill bar. Init runs
 * on each enable, resets the running sums, writes every label through WriteValue and then divides
 * the sums. It also points the back button at closing the popup until the screen is disabled, when
 * the previous callback is put back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressController : MonoBehaviour
{
    public Image TotalCompleteBar;

    public TMPro.TextMeshProUGUI ThisLandPortals;
    public TMPro.TextMeshProUGUI ThisLandItems;
    public TMPro.TextMeshProUGUI ThisLandQuests;
    public TMPro.TextMeshProUGUI ThisLandStars;

    public TMPro.TextMeshProUGUI AllLandsPortals;
    public TMPro.TextMeshProUGUI AllLandsItems;
    public TMPro.TextMeshProUGUI AllLandsQuests;
    public TMPro.TextMeshProUGUI AllLandsStars;
    public TMPro.TextMeshProUGUI AllLandsCreatures;

    public GameObject Creatures;

    /// <summary>
    /// Weighted sums of the all-lands counts only; they are reset at the start of each Init so that
    /// re-enabling the screen does not add them up twice.
    /// </summary>
    private float _totalToBeDone = 0;
    private float _totalDone = 0;
    public float TotalProgress = 0;

    void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        _totalToBeDone = 0;
        _totalDone = 0;
        WriteValue(ThisLandPortals, Portal.PORTALS_PER_LAND, Storage.getHighestUnlockedScene() + 1);
        WriteValue(ThisLandItems, ItemsAndCollections.getCollectionItemsCount(false), ItemsAndCollections.getCollectionItemsCount(true));
        WriteValue(ThisLandQuests, Missions.getLandMissions().Count, Missions.getCompletedMissions().Count);
        WriteValue(ThisLandStars, Portal.PORTALS_PER_LAND * Storage.MAX_STARS_PER_PORTAL, Storage.StarsForLand());

        WriteValue(AllLandsPortals, Portal.PORTALS_PER_LAND * Storage.setCount, Storage.getUnlockedSceneCount(), true);
        WriteValue(AllLandsItems, ItemsAndCollections.getCollectionItemsCount(false, -2), ItemsAndCollections.getCollectionItemsCount(true, -2), true);
        WriteValue(AllLandsQuests, Missions.getLandMissions(-2).Count, Missions.getCompletedMissions(-2).Count, true);
        // Stars, and creatures below, weigh a third as much as portals, items and quests in the
        // total; e.g. 30 of 90 stars adds 10 to done and 30 to to-be-done.
        WriteValue(AllLandsStars, Storage.setCount * Portal.PORTALS_PER_LAND * Storage.MAX_STARS_PER_PORTAL, Storage.TotalStars, true, 0.33f);
        if (ReleaseConfig.UseCreatureGame)
            WriteValue(AllLandsCreatures, CardsInfo.TotalCards, CardsInfo.UniqueCardsCollected, true, 0.33f);
        else
            Creatures.SetActive(false);

        TotalProgress = _totalDone / _totalToBeDone;
        TotalCompleteBar.fillAmount = TotalProgress;

        // The callback is replaced on every Init and restored in OnDisable, so the back button
        // closes this popup only while it is shown.
        SoftKeys.BackButtonCallback = () => OnClose();
    }

    void OnClose()
    {
        try
        {
            GetComponent<PopupEffect>().disable();
        }
        catch
        {
        }
    }
    void WriteValue(TMPro.TextMeshProUGUI a_target, int a_all, int a_current, bool a_countForTotal = false, float a_valueFactor = 1)
    {
        // Labels read current first, e.g. "3 / 10"; only calls with a_countForTotal set feed the
        // bar.
        a_target.text = a_current + " / " + a_all;
        if (a_countForTotal)
        {
            _totalDone += a_current * a_valueFactor;
            _totalToBeDone += a_all * a_valueFactor;
        }
    }

    void OnDisable()
    {
        SoftKeys.BackButtonCallback = SoftKeys.PreviousBackButtonCallback;
    }
}
