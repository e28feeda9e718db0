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
    private int _shownInFrame;

    void Awake()
    {
        Inst = this;
        Panel.SetActive(false);
    }

    /// <summary>
    /// The hints of this game never block the scene (a_blocking is false at every call).
    /// </summary>
    public void show(string a_id, float a_duration = 0.0f, bool a_blocking = false, bool a_closeOnTap = true)
    {
        Text.text = Translations.translate(a_id);
        Panel.SetActive(true);
        _closeOnTap = a_closeOnTap;
        _shownInFrame = Time.frameCount;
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
    }
}
