/*
 * Runs the sliding shop panel. Each tab button carries a set of item types, and picking a tab
 * feeds those types to the SubShopController and restyles every tab. Init must run first: it
 * caches the open and closed heights, starts IAP, selects the first tab, then either opens on a
 * pending AutoOpen tab or snaps shut. Open, Close and Toggle slide the Store rect between the two
 * heights and keep isPanelOpen in step. While open, the shop listens for other panels opening so
 * it can close itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ShopButtonController : MonoBehaviour {
    public string Description_id;
    public ItemType[] itemTypes;

    void Start() {
        // The resources tab is removed while creature cards are locked; setSubShop skips the
        // destroyed entry through Unity's null check.
        if (gameObject.name == "tab_resources" && CardsInfo.IsCreatureCardsLocked) {
            Destroy(gameObject);
        }
    }
}

public class ShopController : MonoBehaviour {

    /// <summary>
    /// A tab name set by other code before Init, which opens on it once and clears it.
    /// </summary>
    public static string AutoOpen = string.Empty;

    public static ShopController Inst;

    public SubShopController shop;
    public ShopButtonController[] Buttons;
    public GameObject background;
    public TextMeshProUGUI Description;

    IAP _iap;
    /// <summary>
    /// Starts true so that the Close(true) in Init really runs and snaps the panel shut.
    /// </summary>
    bool isPanelOpen = true;
    Canvas _canvas;
    RectTransform shopRectTrans;

    float _closeY;
    float _openY;

    public List<string> ItemsRecentlyChanged = new List<string>();
    // Use this for initialization
    internal void Init() {
        Inst = this;

        gameObject.SetActive(true);

        shopRectTrans = transform.Find("Store").GetComponent<RectTransform>();
        var rect = gameObject.GetComponent<RectTransform>();

        _openY = shopRectTrans.localPosition.y;
        _closeY = -rect.rect.height;

        _iap = GetComponent<IAP>();
        _iap.Init(onIAPInitReady);

        // open on first button and set subShop
        setSubShop(Buttons[0].itemTypes);

        GetComponent<InventoryController>().Init();

        if(AutoOpen != string.Empty) {
            Open(AutoOpen);
            AutoOpen = string.Empty;
        }else {
            Close(true);
        }
    }

    private void onIAPInitReady() {
        // A purchase with a receipt restores the unlimited energy or no-ads flag. The top bar is
        // refreshed either way.
        var product = IAP.GetProduct(Keys.IAP_UNLIMITED_ENERGY);
        if (product != null && product.hasReceipt) {
            Storage.HasUnlimitedEnergy = true;
        }

        TopBar.Inst.setUnlimitedMode();

        var noAdsProduct = IAP.GetProduct(Keys.IAP_NO_ADS);
        if (noAdsProduct != null && noAdsProduct.hasReceipt) {
            Storage.HasNoAds = true;
        }
    }

    public void onItemTypeClick() {
        GameObject go = EventSystem.current.currentSelectedGameObject;
        ShopButtonController btn = go.GetComponent<ShopButtonController>();
        var itemTypes = btn.itemTypes;

        setSubShop(itemTypes);
    }

    void setSubShop(ItemType[] a_itemTypes) {

        // Tabs are matched by their first item type. Reselecting the same tab keeps the list's
        // scroll, while any other tab scrolls it back to zero.
        var shopAlreadyOpen = shop.itemTypes != null && shop.itemTypes.Length > 0 && shop.itemTypes[0] == a_itemTypes[0];
        shop.itemTypes = a_itemTypes;

        shop.Reload();

        if (!shopAlreadyOpen)
            shop.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        background.transform.SetSiblingIndex(1);

        // Each unselected tab height drops by (140 - 120) / 5 = 4 per button in order, so the
        // first is 136, the second 132 and the third 128.
        var totalHeight = 140;
        var aimHeight = 120;
        var space = 5;
        var fullDelta = totalHeight - aimHeight;
        var delta = fullDelta / space;
        var height = totalHeight;

        foreach (var button in Buttons) {
            height -= delta;
            if (button != null) {
                // This is array reference comparison, so only the button holding the very array
                // passed in counts as selected. Each other tab is moved to sibling index 1,
                // beneath the background, which moves up one index each time. It then sinks to
                // -180 and shrinks.
                if (button.itemTypes != a_itemTypes) {
                    // close
                    button.transform.SetSiblingIndex(1);

                    // pic. hide where covered by other buttons
                    button.transform.GetChild(0).GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);

                    float maxHeight = -180;
                    button.GetComponent<RectTransform>().DOAnchorPosY(maxHeight, 0.2f);

                    button.GetComponent<RectTransform>().DOSizeDelta(new Vector2(175, height), 0.3f);

                }else {
                    Description.text = Translations.translate(button.Description_id);

                    // also do stretching, since this button should always be on top
                    button.transform.GetChild(0).GetComponent<RectTransform>().DOAnchorPosY(-10f, 0.3f);

                    // The selected tab sits lower, at -190, with a fixed 110 height and its
                    // picture lowered by 10.
                    float maxHeight = -190;
                    button.GetComponent<RectTransform>().DOAnchorPosY(maxHeight, 0.3f);

                    button.GetComponent<RectTransform>().DOSizeDelta(new Vector2(175, 110), 0.3f);
                }
            }
        }
    }

    void setSubShop(ItemType a_itemType) {
        // Uses the first button whose types include the given one; if none does, the current tab
        // stays.
        foreach (var btn in Buttons) {
            foreach (var itemType in btn.itemTypes) {
                if (itemType == a_itemType) {
                    setSubShop(btn.itemTypes);
                    return;
                }
            }
        }
    }

    void setSubShop(string a_itemType) {
        ItemType itemType = (ItemType)System.Enum.Parse(typeof(ItemType), a_itemType);
        setSubShop(itemType);
    }

    public void Open(string a_type = "") {

        if (!isPanelOpen) {
            // While the shop is open, the back button closes it, and Close hands the back button
            // to the map again.
            SoftKeys.BackButtonCallback = () => Close();

            if (a_type != string.Empty) {
                setSubShop(a_type);
            }

            Toggle();
        }else {
            // change tab
            if (a_type != string.Empty) {
                setSubShop(a_type);
            }else {
                // Open with no tab while already open works as a toggle.
                Close();
            }
        }
    }

    public void Flash(string a_type) {
        var entries = shop.GetComponentsInChildren<ShopEntryController>();
        var scrollPositionSet = false;
        var groupLayout = shop.GetComponent<VerticalLayoutGroup>();

        var spacing = groupLayout.spacing;
        // Every entry is taken to share the first entry's height, so entry i scrolls to i *
        // (spacing + height). With spacing 10 and height 100, entry 3 scrolls to 330.
        var height = entries[0].GetComponent<RectTransform>().sizeDelta.y;
        spacing += height;

        for (int i = 0; i < entries.Length; i++) {
            var entry = entries[i];
            // All matching entries flash, but only the first match sets the scroll position.
            if (entry.Item.type.ToString() == a_type) {
                entry.FlashItem();

                if(!scrollPositionSet) {
                    scrollPositionSet = true;
                    var anchor = shop.GetComponent<RectTransform>().anchoredPosition;
                    anchor.y = spacing * i;
                    shop.GetComponent<RectTransform>().anchoredPosition = anchor;
                    Debug.Log("Entry: " + i);
                }
            }
        }
    }


    void GlobalUICanvas_onPanelOpened(string panel_id) {
        if(panel_id != "shop") {
            Close();
        }
    }

    public void Close(bool a_force = false) {
        if (isPanelOpen) {
            MapController.setBackButton();

            // close
            Toggle(a_force);
        }
    }

    public void Toggle(bool a_force = false) {
        if (isPanelOpen) {
            // A forced close snaps shut and deactivates at once. Otherwise the object is
            // deactivated after the 0.5 second slide only if the panel was not reopened meanwhile.
            if (a_force) {
                var pos = shopRectTrans.localPosition;
                pos.y = _closeY;
                shopRectTrans.localPosition = pos;
                gameObject.SetActive(false);
            } else {
                shopRectTrans.DOLocalMoveY(_closeY, 0.5f)
                .SetEase(Ease.InOutExpo);
                DOVirtual.DelayedCall(0.5f, () => {
                    if (!isPanelOpen) gameObject.SetActive(false);
                });
            }

            GlobalUICanvas.Inst.PanelIsClosed("shop");
            GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
        } else {
            gameObject.SetActive(true);
            shop.Reload();
            shopRectTrans.DOLocalMoveY(_openY, 0.5f)
                .SetEase(Ease.InOutExpo);
            GlobalUICanvas.Inst.PanelIsOpen("shop");
            GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;

            TutorialPopup.Inst.show("tutorial_first_inventory");
        }

        isPanelOpen = !isPanelOpen;
    }

    internal void Reload() {
        // Passing back the same array keeps its button the selected one.
        setSubShop(shop.itemTypes);
    }

    void OnDestroy() {
        GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
    }
}
