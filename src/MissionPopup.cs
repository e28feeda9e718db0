/*
 * Sets the popup's text from the mission's translation key, passing in the name of the item it
 * needs, then shows the panel; Close only hides it.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a mission: what it asks for.
/// </summary>
public class MissionPopup : MonoBehaviour
{
    public static MissionPopup Inst;

    public GameObject Panel;
    public TextMeshProUGUI Text;

    void Awake()
    {
        Inst = this;
        Panel.SetActive(false);
    }

    public void show(Mission a_mission)
    {
        Text.text = Translations.translate("mission_" + a_mission.id, ItemsAndCollections.getItem(a_mission.item).name);
        Panel.SetActive(true);
    }

    public void Close()
    {
        Panel.SetActive(false);
    }
}
