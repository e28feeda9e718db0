using UnityEngine;

/// <summary>
/// The map: its own back-key behaviour and the coins lying at its portals.
/// </summary>
public class MapController : MonoBehaviour
{
    public static MapController Inst;

    public GameObject[] PortalCoins;

    void Awake()
    {
        Inst = this;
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
