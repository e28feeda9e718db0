using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ring button of the portal game, showing how many of that ring the player holds.
/// </summary>
public class RingItemController : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI Count;

    private Action<RingItemController> _onClick;

    public string Id { get; private set; }

    public void Init(string a_id, Action<RingItemController> a_onClick)
    {
        Id = a_id;
        _onClick = a_onClick;
        Icon.sprite = ItemsInAtlas.Inst.getItemSprite(a_id);
        UpdateRing();
    }

    /// <summary>
    /// With a_animate the count pops up as it changes.
    /// </summary>
    public void UpdateRing(bool a_animate = false)
    {
        Count.text = string.Empty + Storage.CountInventoryItem(Id);
        if (a_animate)
        {
            Count.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            Count.transform.DOScale(1.0f, 0.3f);
        }
    }

    public void OnClick()
    {
        _onClick(this);
    }
}
