using UnityEngine;

/// <summary>
/// A small shop popup listing one kind of item for a screen.
/// </summary>
public class MiniShop : MonoBehaviour
{
    public GameObject ShopEntryPrefab;
    public Transform Content;

    protected void reloadEntries(ItemType a_type, string a_screen, System.Action a_buyCallback)
    {
        foreach (Transform entry in Content)
        {
            Destroy(entry.gameObject);
        }
        foreach (CollectionItem item in ItemsAndCollections.getItemsOfType(a_type))
        {
            GameObject obj = Instantiate(ShopEntryPrefab, Content);
            obj.GetComponent<ShopEntryController>().Init(item, a_screen, null, a_buyCallback);
        }
    }
}

/// <summary>
/// The coin packs in a small popup, opened where the player lacks coins; closes after a purchase.
/// </summary>
public class MiniCoinShop : MiniShop
{
    public static MiniCoinShop Inst;

    public GameObject Panel;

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
        reloadEntries(ItemType.currency, "mini_coin_shop", Close);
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
/// The energy items, offered when energy runs low.
/// </summary>
public class EnergyScreen : MiniShop
{
    public void reloadShopEntries()
    {
        reloadEntries(ItemType.energy, "energy_screen", reloadShopEntries);
    }
}

/// <summary>
/// The creature-card eggs.
/// </summary>
public class MiniCardShop : MiniShop
{
    public void reloadShopEntries()
    {
        reloadEntries(ItemType.egg, "card_screen", reloadShopEntries);
    }
}
