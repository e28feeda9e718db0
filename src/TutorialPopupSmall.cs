using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// A small hint text over the game, closed after its time (0: stays), by a tap, or by Close.
/// </summary>
public class TutorialPopupSmall : MonoBehaviour
{
    public static TutorialPopupSmall Inst;

    public GameObject Panel;
    public TextMeshProUGUI Text;

    private Tween _timer;
    private bool _closeOnTap;
    private bool _blocking;
    private int _shownInFrame;

    void Awake()
    {
        Inst = this;
        Panel.SetActive(false);
    }

    /// <summary>
    /// A blocking hint counts as an open panel until it closes.
    /// </summary>
    public void show(string a_id, float a_duration = 0.0f, bool a_blocking = false, bool a_closeOnTap = true)
    {
        Text.text = Translations.translate(a_id);
        Panel.SetActive(true);
        _closeOnTap = a_closeOnTap;
        _blocking = a_blocking;
        _shownInFrame = Time.frameCount;
        if (_blocking)
        {
            GlobalUICanvas.Inst.PanelIsOpen("tutorial_small", false);
        }
        if (_timer != null)
        {
            _timer.Kill();
            _timer = null;
        }
        if (a_duration > 0)
        {
            _timer = DOVirtual.DelayedCall(a_duration, Close);
        }
    }

    void Update()
    {
        if (_closeOnTap && Panel.activeSelf && Time.frameCount > _shownInFrame && Input.GetMouseButtonDown(0))
        {
            Close();
        }
    }

    public void Close()
    {
        Panel.SetActive(false);
        if (_blocking)
        {
            GlobalUICanvas.Inst.PanelIsClosed("tutorial_small");
        }
    }
}
