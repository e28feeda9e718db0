/*
 * Files a collected item into storage. When an image is given, it flies that image onto the
 * inventory button and then pulses the button; other code reaches the controller through the
 * static Inst that Init sets.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class InventoryController : MonoBehaviour {
    public GameObject InventoryButton;

    public static InventoryController Inst;

    // Use this for initialization
    public void Init() {
        Inst = this;
    }

    internal void addItem(CollectionItem a_item, GameObject a_imageObject) {
        try {
            // The item is stored before any animation starts. An exception anywhere in here is
            // reported through Track.Event with the item's id instead of propagating.
            Storage.AddItem(a_item);

            if(a_imageObject != null) {
                a_imageObject.transform.DOMove(InventoryButton.transform.position, 0.7f)
                    .SetEase(Ease.InExpo);

                a_imageObject.transform.DOScale(0.5f, 0.7f)
                    .SetEase(Ease.InCirc)
                    .OnComplete(() => onMoveDone(a_imageObject));
            }
        }catch(System.Exception e) {
            var id = string.Empty;
            if (a_item == null) {
                id = "a_item is null";
            }else {
                id = "a_item.id = " + a_item.id;
            }

            Track.Event("exception", new Dictionary<string, object> {
                { "message", id },
                { "logString", e.Message },
                { "stackTrace", e.StackTrace },
            });
        }
    }

    void onMoveDone(GameObject a_imageObject) {
        Destroy(a_imageObject);
        // DOKill(true) completes any pulse still running, so the new 1.2 yoyo starts from the
        // button's resting scale.
        InventoryButton.transform.DOKill(true);
        InventoryButton.transform.DOScale(1.2f, 0.15f)
            .SetEase(Ease.InOutCirc)
            .SetLoops(2, LoopType.Yoyo);
    }
}
