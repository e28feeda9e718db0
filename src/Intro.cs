/*
 * Shows the round's intro panel with the portal title, item count and an optional special-mode
 * line. Show sets the texts and raises a flag. Update then waits until no other UI panel is open,
 * starts the animation half a second later, and registers the intro as an open panel. Any tap
 * closes it at once, and onComplete unregisters the panel and destroys the object.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class Intro : MonoBehaviour
{
    public TextMeshProUGUI PortalText;
    public TextMeshProUGUI FindText;
    public TextMeshProUGUI SpecialText;
    public DOTweenAnimation MainAnimation;

    private bool _doShow;
    private bool _killed;

    public void Show(string a_portalText, string a_findText, string a_specialText)
    {
        PortalText.text = a_portalText;
        FindText.text = a_findText;
        SpecialText.text = a_specialText;

        if(a_specialText == string.Empty)
        {
            // An empty special text hides the whole line, including its container.
            SpecialText.transform.parent.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
        _doShow = true;
    }

    void Update()
    {
        if (!_killed)
        {
            if (_doShow)
            {
                if (!GlobalUICanvas.Inst.AnyPanelsOpen)
                {
                    _doShow = false;
                    DOVirtual.DelayedCall(0.5f, startAnim);
                }
            }

            if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                onComplete(false);
            }
        }
    }

    private void startAnim()
    {
        // The delayed call may fire after a tap has already closed the intro.
        if (_killed) { return; }
        SoundController.playSound("wobble");
        GlobalUICanvas.Inst.PanelIsOpen("intro");
        MainAnimation.DOPlay();
    }

    public void OnPlayLogo()
    {
    }

    /// <summary>
    /// Destroys the object after a 1-second delay by default; a tap passes false to remove it
    /// immediately.
    /// </summary>
    public void onComplete(bool a_delayed = true)
    {
        _killed = true;
        GlobalUICanvas.Inst.PanelIsClosed("intro");
        Destroy(gameObject, a_delayed ? 1.0f : 0.0f);
    }

}
