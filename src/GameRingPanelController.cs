/*
 * Manages the four ring buttons during a round. Init must be called once: it publishes the
 * instance, binds each ring slot to its id by array order, and subscribes to
 * CoreGameData.ItemAdded, which OnDestroy undoes. Collected ring items are added to inventory and
 * animate flying into their button. Tapping a button spends one ring if RingController applies it,
 * or opens the item details if none are owned. HighLight pulses one button until it is tapped, and
 * HiddenObjectGame's ring tutorial can limit clicks to the fire ring.
 */
using DG.Tweening;
using UnityEngine;
using System;

public class GameRingPanelController : MonoBehaviour
{

    public RingItemController[] rings;
    public GameObject background;

    /// <summary>
    /// Id of the ring that is currently pulsing, or null; only one ring is highlighted at a time.
    /// </summary>
    private string _itemHighlit;
    public static GameRingPanelController Inst;

    public void Init()
    {
        Inst = this;
        rings[0].Init("ring_fire", OnClick);
        rings[1].Init("ring_water", OnClick);
        rings[2].Init("ring_earth", OnClick);
        rings[3].Init("ring_wind", OnClick);

        CoreGameData.ItemAdded += addItem;
    }

    internal void updateRings()
    {
        foreach (RingItemController ring in rings)
        {
            ring.UpdateRing();
        }
    }

    internal void OnClick(RingItemController a_ringItem)
    {
        // During the ring tutorial every other ring is ignored; tapping the fire ring ends the
        // tutorial and removes its popup and pointer.
        if (HiddenObjectGame.Inst.OnlyAllowFireRing)
        {
            if (a_ringItem.Id != "ring_fire")
            {
                return;
            }
            else
            {
                HiddenObjectGame.Inst.OnlyAllowFireRing = false;
                TutorialPopupSmall.Inst.Close();
                HiddenObjectGame.Inst.FireTutorialFinger.SetActive(false);
            }
        }

        if (Storage.CountInventoryItem(a_ringItem.Id) > 0)
        {
            if (_itemHighlit == a_ringItem.Id)
            {
                // Stops the endless pulse and resets the scale before the ring is used.
                a_ringItem.transform.DOKill();
                a_ringItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                _itemHighlit = null;
            }
            // Inventory is reduced only when RingController reports that the ring was applied, so
            // a rejected use costs nothing.
            bool success = RingController.Inst.ClickRing(a_ringItem.Id);

            if (success)
            {
                Storage.RemoveInventoryItem(a_ringItem.Id);
                a_ringItem.UpdateRing(true);
            }
        }
        else
        {
            ItemDetail.Inst.Show(a_ringItem.Id, false, false, true);
        }
    }

    /// <summary>
    /// Does nothing while another ring is pulsing; the yoyo loop runs until OnClick kills it.
    /// </summary>
    internal void HighLight(string a_id)
    {
        if (_itemHighlit != null)
        {
            return;
        }

        for (int i = 0; i < rings.Length; i++)
        {
            if (rings[i].Id == a_id)
            {
                rings[i].transform
                    .DOScale(1.3f, 0.5f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InSine);

                _itemHighlit = a_id;
            }
        }

    }

    /// <summary>
    /// The item is stored in inventory immediately; the animation only delays the button refresh
    /// until the image arrives and is destroyed.
    /// </summary>
    internal void addItem(CollectionItem a_item, GameObject a_imageObject)
    {
        Storage.AddInventoryItem(a_item.id);
        RingItemController button = getRingItemController(a_item.id);

        a_imageObject.transform.DOMove(button.transform.position, 0.7f)
            .SetEase(Ease.InExpo);

        a_imageObject.transform.DOScale(0.5f, 0.7f)
            .SetEase(Ease.InCirc)
            .OnComplete(() => onMoveDone(a_imageObject, button));
    }

    private void onMoveDone(GameObject a_imageObject, RingItemController a_button)
    {
        Destroy(a_imageObject);
        a_button.UpdateRing(true);
    }

    /// <summary>
    /// Returns null when no ring slot has the id.
    /// </summary>
    private RingItemController getRingItemController(string a_id)
    {
        for (int i = 0; i < rings.Length; i++)
        {
            if (rings[i].Id == a_id)
            {
                return rings[i];
            }
        }

        return null;
    }

    private void OnDestroy()
    {
        CoreGameData.ItemAdded -= addItem;
    }
}
