/*
 * Builds one entry under Content for each item to find. Each entry is named by the item's id, so
 * RemoveItem can find it with Content.Find and destroy it. Words mode hides the picture and shows
 * the translated type. The other modes hide the text and show the item's sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of the items still to find: as pictures, as black shadows, or as their names.
/// </summary>
public class ItemsPanelController : MonoBehaviour
{
    public GameObject EntryPrefab;
    public Transform Content;

    public void Init(SearchMode a_searchMode)
    {
        foreach (Item item in Scene.Inst.ItemsToFind)
        {
            GameObject entry = Instantiate(EntryPrefab, Content);
            entry.name = item.id;
            Image image = entry.GetComponentInChildren<Image>();
            TextMeshProUGUI word = entry.GetComponentInChildren<TextMeshProUGUI>();
            if (a_searchMode == SearchMode.words)
            {
                image.gameObject.SetActive(false);
                word.text = Translations.translate(item.type);
            }
            else
            {
                image.sprite = item.rawSprite(true);
                image.sprite.name = item.type;
                // The black tint multiplies every opaque pixel to black, so shadows mode shows
                // only the outline; white leaves the sprite as drawn.
                image.color = a_searchMode == SearchMode.shadows ? Color.black : Color.white;
                word.gameObject.SetActive(false);
            }
        }
    }

    public void RemoveItem(string a_id)
    {
        Transform entry = Content.Find(a_id);
        if (entry != null)
        {
            Destroy(entry.gameObject);
        }
    }
}
