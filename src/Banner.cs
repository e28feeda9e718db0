/*
 * Fills in the banner and starts a DOTween delayed call that fires hide after ShowTime seconds. A
 * tap in a later frame also calls hide. hide runs only once: it kills the timer, destroys the
 * banner and then calls back.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A banner with two texts and a picture; it goes when tapped or after its time, then calls back.
/// </summary>
public class Banner : MonoBehaviour
{
    public TextMeshProUGUI UpperText;
    public TextMeshProUGUI LowerText;
    public Image Picture;
    public float ShowTime = 3.0f;

    private System.Action _callback;
    private Tween _timer;
    private int _shownInFrame;
    private bool _done;

    public void Show(string a_upperText, string a_lowerText, Sprite a_sprite, System.Action a_callback)
    {
        UpperText.text = a_upperText;
        LowerText.text = a_lowerText;
        Picture.sprite = a_sprite;
        _callback = a_callback;
        _shownInFrame = Time.frameCount;
        _timer = DOVirtual.DelayedCall(ShowTime, hide);
    }

    void Update()
    {
        // The frame check ignores a tap in the frame where Show ran, so the tap that opened the
        // banner does not close it at once.
        if (Time.frameCount > _shownInFrame && Input.GetMouseButtonDown(0))
        {
            hide();
        }
    }

    private void hide()
    {
        if (_done)
        {
            return;
        }
        // The timer and a tap can both reach hide, so this flag keeps the callback to a single
        // call.
        _done = true;
        _timer.Kill();
        Destroy(gameObject);
        if (_callback != null)
        {
            _callback();
        }
    }
}
