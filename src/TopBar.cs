using TMPro;
using UnityEngine;

/// <summary>
/// The map's top bar: the player's coins and energy.
/// </summary>
public class TopBar : MonoBehaviour
{
    public static TopBar Inst;

    public TextMeshProUGUI Coins;
    public TextMeshProUGUI Energy;

    private bool _unlimited;

    void Awake()
    {
        Inst = this;
    }

    void Update()
    {
        Coins.text = string.Empty + Storage.Coins;
        Energy.text = _unlimited ? Translations.translate("top_bar_unlimited") : Storage.Energy + " / " + Storage.MAX_ENERGY;
    }

    /// <summary>
    /// With unlimited energy the bar shows no energy count.
    /// </summary>
    public void setUnlimitedMode()
    {
        _unlimited = Storage.HasUnlimitedEnergy;
    }
}
