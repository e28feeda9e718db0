using UnityEngine;

/// <summary>
/// The coin packs in a small popup, opened where the player lacks coins; closes after a purchase.
/// </summary>
public class MiniCoinShop : MonoBehaviour
{
    public static MiniCoinShop Inst;

    public GameObject Panel;
    public GameObject ShopEntryPrefab;
    public Transform Content;

    private System.Action _onDone;

    void Awake()
    {
        Inst = this;
        Panel.SetActive(false);
    }

    public void Show(System.Action a_onDone)
    {
        _onDone = a_onDone;
        Panel.SetActive(true);
        foreach (Transform entry in Content)
        {
            Destroy(entry.gameObject);
        }
        foreach (CollectionItem item in ItemsAndCollections.getItemsOfType(ItemType.currency))
        {
            GameObject obj = Instantiate(ShopEntryPrefab, Content);
            obj.GetComponent<ShopEntryController>().Init(item, "mini_coin_shop", null, Close);
        }
    }

    public void Close()
    {
        Panel.SetActive(false);
        if (_onDone != null)
        {
            _onDone();
        }
    }
}

/// <summary>
/// The energy screen. Nothing in this release spends energy, so nothing opens one, and it has no
/// entries to reload.
/// </summary>
public class EnergyScreen : MonoBehaviour
{
    public void reloadShopEntries()
    {
    }
}

/// <summary>
/// The creature-card egg shop, left out with the creature game (ReleaseConfig); it has no entries
/// to reload.
/// </summary>
public class MiniCardShop : MonoBehaviour
{
    public void reloadShopEntries()
    {
    }
}
