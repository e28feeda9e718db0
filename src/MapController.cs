using TMPro;
using UnityEngine;

/// <summary>
/// The map: an entry for each open portal of the current land, the daily quest, its own back-key
/// behaviour and the coins lying at its portals.
/// </summary>
public class MapController : MonoBehaviour
{
    public static MapController Inst;

    /// <summary>
    /// The current land's portals, one an entry, in order.
    /// </summary>
    public GameObject[] Portals;
    public GameObject[] PortalCoins;

    void Awake()
    {
        Inst = this;
    }

    void Start()
    {
        showPortals();
    }

    /// <summary>
    /// Shows the portals up to the highest unlocked one, each labelled with its number as the player
    /// counts it.
    /// </summary>
    internal void showPortals()
    {
        int highest = Storage.getHighestUnlockedScene();
        for (int i = 0; i < Portals.Length; i++)
        {
            Portals[i].GetComponentInChildren<TextMeshProUGUI>(true).text = Translations.translate("ho_intro_portal", Portal.RealPortalNumber(i).ToString());
            Portals[i].SetActive(i <= highest);
        }
    }

    /// <summary>
    /// A portal's entry: the portal game plays that scene (or a quest's marker).
    /// </summary>
    public void OnPortal(int a_scene)
    {
        CoreGameData.CurrentScene = a_scene;
        Transition.LoadScene("portal");
    }

    /// <summary>
    /// The daily quest's entry: the portal game plays a scene of another land.
    /// </summary>
    public void OnDailyQuest()
    {
        OnPortal(-2);
    }

    /// <summary>
    /// Gives the back key back to the map, where it has nothing to close.
    /// </summary>
    public static void setBackButton()
    {
        SoftKeys.BackButtonCallback = Inst.onBackButton;
    }

    private void onBackButton()
    {
        Debug.Log("Back key on the map: nothing to close");
    }

    /// <summary>
    /// The coin potion puts the collected coins back at the portals.
    /// </summary>
    public void addCoinsAgain()
    {
        foreach (GameObject coin in PortalCoins)
        {
            coin.SetActive(true);
        }
    }
}
