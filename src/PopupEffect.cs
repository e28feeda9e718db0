using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows its popup at full size when enabled; disable shrinks it away and then calls back.
/// </summary>
public class PopupEffect : MonoBehaviour
{
    private const float CLOSE_TIME = 0.2f;

    void OnEnable()
    {
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Closes without a click of its own; the portal game's Continue plays one before it.
    /// </summary>
    public void disable()
    {
        disableWithCallback(null, false);
    }

    /// <summary>
    /// The close runs in real time, so it also ends while the game is paused.
    /// </summary>
    public void disableWithCallback(System.Action a_callback, bool playSound = true)
    {
        if (playSound)
        {
            SoundController.playSound("click");
        }
        transform.DOScale(0.0f, CLOSE_TIME).SetEase(Ease.InBack).SetUpdate(true);
        DOVirtual.DelayedCall(CLOSE_TIME, () =>
        {
            gameObject.SetActive(false);
            if (a_callback != null)
            {
                a_callback();
            }
        });
    }
}
