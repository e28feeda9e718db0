using DG.Tweening;
using UnityEngine;

/// <summary>
/// Rings used as hints: a ring shows where one item still to find lies.
/// </summary>
public class RingController : MonoBehaviour
{
    public static RingController Inst;

    public GameObject HintMarker;

    private Tween _hideHint;

    void Awake()
    {
        Inst = this;
        HintMarker.SetActive(false);
    }

    /// <summary>
    /// Returns whether the ring was used: not while the scene is locked or nothing is left to find.
    /// </summary>
    public bool ClickRing(string a_id)
    {
        Item item = Scene.Inst.locked ? null : Scene.Inst.NextItemToFind();
        if (item == null)
        {
            return false;
        }
        HintMarker.transform.position = Scene.Inst.WorldCenter(item);
        HintMarker.SetActive(true);
        if (_hideHint != null)
        {
            _hideHint.Kill();
        }
        _hideHint = DOVirtual.DelayedCall(3.0f, () => HintMarker.SetActive(false));
        return true;
    }
}
