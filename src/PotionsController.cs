using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Active potions: a used potion works for its time, and shows here until it ends.
/// </summary>
public class PotionsController : MonoBehaviour
{
    public static PotionsController Inst;

    public TextMeshProUGUI ActivePotions;

    void Awake()
    {
        Inst = this;
    }

    void Update()
    {
        string active = string.Empty;
        foreach (CollectionItem potion in ItemsAndCollections.getItemsOfType(ItemType.potion))
        {
            if (!Storage.canAddPotion(potion.id))
            {
                active += potion.name + " ";
            }
        }
        ActivePotions.text = active.Trim();
    }

    /// <summary>
    /// Activates the potion; its image flies here and goes.
    /// </summary>
    public void addItem(CollectionItem a_item, GameObject a_imageObject)
    {
        Storage.ActivatePotion(a_item.id);
        a_imageObject.transform.DOMove(transform.position, 0.7f).SetEase(Ease.InExpo).OnComplete(() => Destroy(a_imageObject));
    }
}
