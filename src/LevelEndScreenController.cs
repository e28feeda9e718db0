using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The portal's result: the coins won (paid into the player's coins), the element found, and a new
/// star. Its button goes back.
/// </summary>
public class LevelEndScreenController : MonoBehaviour
{
    public TextMeshProUGUI CoinsText;
    public Image Element;
    public GameObject Star;

    private System.Action _callback;
    private bool _shown;

    /// <summary>
    /// Shown once; later calls (a tap that also skips the fireworks) change nothing.
    /// </summary>
    public void show(int a_coins, string a_elementId, System.Action a_callback, HiddenObjectGame a_game)
    {
        if (_shown)
        {
            return;
        }
        _shown = true;
        _callback = a_callback;
        Storage.Coins += a_coins;
        CoinsText.text = "+" + a_coins;
        Element.gameObject.SetActive(a_elementId != string.Empty);
        if (a_elementId != string.Empty)
        {
            Element.sprite = ItemsInAtlas.Inst.getItemSprite(a_elementId);
        }
        Star.SetActive(CoreGameData.StarAdded);
        gameObject.SetActive(true);
    }

    public void OnContinue()
    {
        _callback();
    }
}
