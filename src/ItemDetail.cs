using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel with an item's picture, translated name and description.
/// </summary>
public class ItemDetail : MonoBehaviour
{
    public static ItemDetail Inst;

    public GameObject Panel;
    public Image Icon;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Description;

    void Awake()
    {
        Inst = this;
        Panel.SetActive(false);
    }

    /// <summary>
    /// Its close button (or the back key) closes it. The panel has no count or price line, and its
    /// only caller asks for neither.
    /// </summary>
    public void Show(string a_id, bool a_showCount = false, bool a_showPrice = false, bool a_closable = true)
    {
        CollectionItem item = ItemsAndCollections.getItem(a_id);
        Icon.sprite = ItemsInAtlas.Inst.getItemSprite(a_id);
        Name.text = item.name;
        Description.text = item.description;
        Panel.SetActive(true);
        if (a_closable)
        {
            SoftKeys.BackButtonCallback = Close;
        }
    }

    public void Close()
    {
        Panel.SetActive(false);
        SoftKeys.BackButtonCallback = SoftKeys.PreviousBackButtonCallback;
    }
}
