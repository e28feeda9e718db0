using TMPro;
using UnityEngine;

/// <summary>
/// Shows a tutorial's text once per player; a tap closes it and runs the callback.
/// </summary>
public class TutorialPopup : MonoBehaviour
{
    public static TutorialPopup Inst;

    public GameObject Panel;
    public TextMeshProUGUI Text;
    public GameObject Character;

    private System.Action _onClose;
    private int _shownInFrame;

    void Awake()
    {
        Inst = this;
        Panel.SetActive(false);
    }

    /// <summary>
    /// Returns whether the tutorial was shown; one already seen is not shown again, and its callback
    /// runs at once.
    /// </summary>
    public bool show(string a_id, System.Action a_onClose = null, bool a_showCharacter = false, string[] a_args = null)
    {
        if (Storage.hasTutorialBeenShown(a_id))
        {
            if (a_onClose != null)
            {
                a_onClose();
            }
            return false;
        }
        Storage.tutorialShown(a_id);
        Text.text = Translations.translate(a_id, a_args);
        Character.SetActive(a_showCharacter);
        Panel.SetActive(true);
        _onClose = a_onClose;
        _shownInFrame = Time.frameCount;
        GlobalUICanvas.Inst.PanelIsOpen("tutorial", false);
        return true;
    }

    void Update()
    {
        if (Panel.activeSelf && Time.frameCount > _shownInFrame && Input.GetMouseButtonDown(0))
        {
            close();
        }
    }

    private void close()
    {
        Panel.SetActive(false);
        GlobalUICanvas.Inst.PanelIsClosed("tutorial");
        System.Action onClose = _onClose;
        _onClose = null;
        if (onClose != null)
        {
            onClose();
        }
    }
}
