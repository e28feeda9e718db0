/*
 * Drives one shop row for a CollectionItem. Init chooses a use action and a buy action from the
 * item's type, id, price and inventory count and from the player's state, then fills the texts,
 * sprite, counter and button visibility. It runs again through reload after buys, uses and
 * rewards, so the row follows the new inventory. The click handlers dispatch on the chosen action
 * to coin payment, rewarded ads, in-app purchase or item use, log a tracking event and then call
 * the optional callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;

public class ShopEntryController : MonoBehaviour
{
	public TextMeshProUGUI	item_name;
	public TextMeshProUGUI	description;
	public TextMeshProUGUI	price;
	public TextMeshProUGUI	counter;
	public Image			image;
	public Image			coin;
	public Button			buyButton;
	public Button			useButton;
	public GameObject		ad_icon;

	private TextMeshProUGUI	_buyButtonText;
	private TextMeshProUGUI	_useButtonText;

	/// <summary>
	/// Set by Init and read by the click handlers, so a click acts on whatever the last Init
	/// decided.
	/// </summary>
	private ButtonAction	_buyButtonAction;
	private ButtonAction	_useButtonAction;

	private CollectionItem	_item;
	private Mission			_itemMission;

	private string			_screen;

	//Callback when using the item, eg closing the parent screen
	private System.Action	_useButtonCallback;
	//Callback when buying the item
	private System.Action	_buyButtonCallback;


	//If the Eggs or Cards are at their max capacity
	private bool max_items_reached = false;

	/// <summary>
	/// Guards listener registration, because Init runs again on every reload and would otherwise
	/// add the same handlers each time.
	/// </summary>
	private bool firstRun = true;

	private enum ButtonAction
	{
		none,
		buy,
		use,
		ad,
		trade,
		getcoins,
		purchase,
		buy_as_reward
		
	};

	public CollectionItem Item {
		get { return _item; }
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so the rest of Init still runs for rows
	/// removed here.
	/// </summary>
	public void Init (CollectionItem a_item, string a_screen, System.Action a_useButtonCallback = null, System.Action a_buyButtonCallback = null)
	{

		_item = a_item;

		_screen = a_screen;

		_useButtonCallback = a_useButtonCallback;

		_buyButtonCallback = a_buyButtonCallback;

		_buyButtonText = buyButton.GetComponentInChildren<TextMeshProUGUI>(true);
		_useButtonText = useButton.GetComponentInChildren<TextMeshProUGUI>(true);

		if(_item.id == "unlimited_energy" && Storage.HasUnlimitedEnergy)
		{
			Destroy (this.gameObject);
		}

		if(_item.id == "no_ads" && Storage.HasNoAds) {
			Destroy (this.gameObject);
		}

		if(_item.id == "rune_stone" && Storage.areAllPortalsUnlocked())
		{
			Destroy (this.gameObject);
		}


		if(_item.type == ItemType.egg && !CardsInfo.FreeSlotsAvailable)
		{
			//All egg slots are full, we can't buy more
			max_items_reached = true;
		}

		//Reset visability of all and ad_icon
		ad_icon.SetActive(false);
		image.gameObject.SetActive(true);
		buyButton.gameObject.SetActive(true);
		useButton.gameObject.SetActive(true);

		price.color = Color.white;

		//Default
		_useButtonAction = ButtonAction.use;
		// The use rules are applied in order and later ones win. For example, an energy item with
		// count 3 keeps use unless energy is full. Mission items then get use or none from their
		// mission alone, and element or egg items always end with none.
		if (_item.type == ItemType.ring || _item.type == ItemType.currency) {
			_useButtonAction = ButtonAction.none;
		}
		if (_item.type == ItemType.potion &&  !Storage.canAddPotion(_item.id)) {
			_useButtonAction = ButtonAction.none;
		}
		if (_item.InventoryCount == 0) {
			_useButtonAction = ButtonAction.none;
		}
		if (_item.type == ItemType.energy && Storage.IsEnergyFull) {
			_useButtonAction = ButtonAction.none;
		}

		_itemMission = Missions.MissionNeedsItem(_item.id);
		if (_item.type == ItemType.missionitem) {
			if (_itemMission != null && _itemMission.ShouldShowOnMap) {
				_useButtonAction = ButtonAction.use;
			} else {
				_useButtonAction = ButtonAction.none;
			}
		}

		//Temp
		if (_item.type == ItemType.element || _item.type == ItemType.egg) {
			_useButtonAction = ButtonAction.none;
		}
		
		switch (_useButtonAction)
		{
			case ButtonAction.use:
				_useButtonText.text = Translations.translate( "item_detail_screen_use");
				break;

			case ButtonAction.none:
				_useButtonText.transform.parent.gameObject.SetActive(false);
				break;
		}

		//Default
		_buyButtonAction = ButtonAction.buy;
		// Buy precedence: price -2 means ad, -3 means real-money purchase, and rune_stone is
		// granted as a reward. A coin balance below the price overrides all of these with
		// getcoins. For example, price 120 with 80 coins gives getcoins, while price -2 with 0
		// coins stays ad. On the energy screen an owned item gets no buy action.
		if (_item.price == -2)
		{
			_buyButtonAction = ButtonAction.ad;
		}
		if (_item.price == -3)
		{
			_buyButtonAction = ButtonAction.purchase;
		}
		if (_item.id == "rune_stone")
		{
			_buyButtonAction = ButtonAction.buy_as_reward;
		}

		if (Storage.Coins < _item.price) {
			_buyButtonAction = ButtonAction.getcoins;
		}

		if (_screen == "energy_screen" && _item.InventoryCount > 0) {
			_buyButtonAction = ButtonAction.none;
		}


		item_name.text = _item.name;
		description.text = _item.description;

		image.sprite = ItemsInAtlas.Inst.getItemSprite(a_item.id);
	
		image.preserveAspect = true;

		if (_item.InventoryCount > 0) {
			counter.transform.parent.gameObject.SetActive(true);
			counter.text = _item.InventoryCount + "x";
			// A recently changed item pops its counter from scale 2 to 1 over half a second. The
			// loop removes the id until none is left, so the pop plays only once.
			if(ShopController.Inst != null && ShopController.Inst.ItemsRecentlyChanged.Contains(_item.id))
			{
				counter.transform.localScale = new Vector3(2,2,2);
				counter.transform.DOScale(1,0.5f).SetEase(Ease.InCirc);

				while(ShopController.Inst.ItemsRecentlyChanged.Remove(_item.id))
				{

				}

			}
		} else {
			counter.transform.parent.gameObject.SetActive(false);
		}

		// The raw price, including marker values such as -2, stays visible unless a case below
		// hides or replaces it.
		price.text = string.Empty + _item.price;

		switch (_buyButtonAction)
		{
			case ButtonAction.buy:
			case ButtonAction.buy_as_reward:
				_buyButtonText.text = Translations.translate("item_detail_screen_buy");
			break;
			case ButtonAction.getcoins:
				_buyButtonText.text = Translations.translate("item_detail_screen_get_coins");
				price.color = Color.red;
				break;
			case ButtonAction.purchase:
				if (_item.dollars != string.Empty)
				{
					price.text = "$" + _item.dollars;
					coin.sprite =  ItemsInAtlas.Inst.getItemSprite("dollar");
				}  
				else
				{
					price.gameObject.SetActive(false);
					coin.gameObject.SetActive(false);
				}

				_buyButtonText.text = Translations.translate("item_detail_screen_purchase");
				break;
			case ButtonAction.ad:

				price.gameObject.SetActive(false);
				coin.gameObject.SetActive(false);

				_buyButtonText.text = Translations.translate("item_detail_screen_ad");
				ad_icon.SetActive(true);

				// The button stays hidden while no rewarded ad is ready, and the next Init checks
				// again.
				if(!FGLEnhance.IsRewardedAdReady("NEUTRAL")){
					buyButton.gameObject.SetActive(false);
				}

				break;
			case ButtonAction.none:
				buyButton.gameObject.SetActive(false);
				break;
		}

		// Mission items are never bought here: whatever was chosen above, only the use button can
		// remain, and the price, coin and counter are hidden.
		if (_item.type == ItemType.missionitem) {
			_buyButtonAction = ButtonAction.none;

			buyButton.gameObject.SetActive(false);
			useButton.gameObject.SetActive(_useButtonAction == ButtonAction.use);

			coin.gameObject.SetActive(false);
			price.gameObject.SetActive(false);
			counter.gameObject.SetActive(false);
		}

		if(firstRun)
		{
			buyButton.onClick.AddListener(onClickBuy);
			useButton.onClick.AddListener(onClickUse);

			firstRun = false;
		}

		// Applied last, so full egg slots override every earlier buy decision.
		if(max_items_reached)
		{
			_buyButtonAction = ButtonAction.none;
			buyButton.gameObject.SetActive(false);
		}
		
	}

	internal void AppendDescription(string a_text)
	{
		description.text += a_text;
	}

	//Used by Egg Controller
	internal void FlashItem()
	{
		// 16 yoyo loops of 0.3 s end on an even count, so the image returns to its starting scale
		// after 4.8 s.
		image.transform.DOScale(1.2f, 0.3f).SetLoops(4*4, LoopType.Yoyo);
	}
	
	/// <summary>
	/// getcoins opens a coin shop and returns, except in the map scene with no energy screen open.
	/// There it opens the currency shop and falls through the checks below, none of which match, so
	/// only the buy callback still runs.
	/// </summary>
	void onClickBuy()
	{
		Debug.Log(_buyButtonAction);
		if(_buyButtonAction == ButtonAction.getcoins)
		{
			if(_screen == "card_screen") //sorry for the hack
			{
				MiniCoinShop.Inst.Show(updateParentScreen);
				return;
			}
			else
			{
				if(SceneManager.GetActiveScene().name != "map")
				{
					ShopController.AutoOpen = "currency";
					
					SceneManager.LoadScene("map");
					return;
				}
				else
				{
					if(GlobalUICanvas.Inst.IsPanelOpen("energyScreen"))
					{
						MiniCoinShop.Inst.Show(updateParentScreen);
						return;
					}
					else
					{
						ShopController.Inst.Open("currency");
					}
				}
			}
		}

		if (_buyButtonAction == ButtonAction.buy || _buyButtonAction == ButtonAction.buy_as_reward)
		{
			//Pay
			Storage.Coins -= Item.price;
			

			// Coins are deducted for both buy and buy_as_reward before anything is granted. On the
			// energy screen the item is added without animation and used at once, and onClickUse
			// supplies its own animated copy.
			if(_buyButtonAction == ButtonAction.buy)
			{
				//Make clone of item for animating purposes
				if(_screen == "energy_screen")
				{
					addItemToInventory(RewardParser.makeItemReward(_item.id), false);
					
					//Also animate
					_useButtonAction = ButtonAction.use;
					onClickUse();
				}
				else
				{
					addItemToInventory(RewardParser.makeItemReward(_item.id));
				}
				
			}
			else if(_buyButtonAction == ButtonAction.buy_as_reward)
			{
				ShopController.Inst.Close();
				// rune_stone goes through the reward screen after the shop closes, not into the
				// inventory.
				SceneController.Inst.showRewardScreen(RewardParser.makeItemReward(_item.id), RewardScreen.RewardSource.shop);
			}


			//track purchase with GA
			string eventID = "buy_item";
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams.Add("from", _screen);
			eventParams.Add("land", Storage.CurrentLand);
			eventParams.Add("type", _item.type);
			eventParams.Add("item", _item.id);
			Track.Event(eventID, eventParams);	


		
		}



		if (_buyButtonAction == ButtonAction.ad)
		{
			//Watch ad
			showRewardedAd();
			return;
		}

		if (_buyButtonAction == ButtonAction.purchase)
		{
			// Turns the dollars text into whole cents by dropping the dot, so "4.99" becomes 499.
			int priceInt = int.Parse(_item.dollars.Replace(".", string.Empty));
			IAP.BuyProductID(_item.id, OnPurchaseSuccess, onPurchaseFail, priceInt);
			return;
		}
		
		// Reached after coin buys and after the getcoins fall-through, because the ad and purchase
		// paths return earlier.
		if(_buyButtonCallback != null)
		{
			_buyButtonCallback();
		}
	}

	private void updateParentScreen() {

		EnergyScreen energyScreen = GameObject.FindObjectOfType<EnergyScreen>();
		if(energyScreen != null) 
		{
			energyScreen.reloadShopEntries();
		}

		MiniCardShop miniCardShop = GameObject.FindObjectOfType<MiniCardShop>();
		if (miniCardShop != null) {
			miniCardShop.reloadShopEntries();
		}
	}
	
	private void onPurchaseFail()
	{
		Debug.Log("Purchase Failed");

		//track purchase with GA
		string eventID = "purchase_failed";
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("reward", _item.reward.Replace(':', '_'));
		Track.Event(eventID, eventParams);	
	}


	
	/// <summary>
	/// With a_animate, a copy of the item image is passed to ProcessReward; otherwise it gets null.
	/// The row is then rebuilt so counts and buttons match.
	/// </summary>
	void addItemToInventory(string a_reward, bool a_animate = true)
	{
		GameObject obj = null;
		
		if(a_animate)
		{
			obj = getDuplicateOfItem();
		}
		SceneController.ProcessReward(obj, a_reward);
		
		reload();

	}

	void reload()
	{
		Init(_item, _screen, _useButtonCallback, _buyButtonCallback);
	}

	/// <summary>
	/// Clones the image under its own parent, then moves it to the global canvas while keeping its
	/// world position. SetAsFirstSibling draws it before the canvas's other children.
	/// </summary>
	private GameObject getDuplicateOfItem()
	{
		GameObject obj = Instantiate(image.gameObject, image.transform.parent);
		
		obj.transform.SetParent(GlobalUICanvas.Inst.transform, true);
		obj.transform.SetAsFirstSibling();
		obj.SetActive(true);

		return obj;
	}

	/// <summary>
	/// Grants the item's reward string rather than its id. It calls the buy callback only in the
	/// mini coin shop.
	/// </summary>
	private void OnPurchaseSuccess(string obj)
	{

		_buyButtonAction = ButtonAction.buy;
		addItemToInventory(_item.reward);


		//track purchase with GA
		string eventID = "purchase_success";
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("reward", _item.reward.Replace(':', '_'));
		Track.Event(eventID, eventParams);	
		
		if(_screen == "mini_coin_shop" && _buyButtonCallback != null) 
		{
			_buyButtonCallback();
		}
	}

	/// <summary>
	/// Mission items close the shop and open their mission popup without touching the inventory.
	/// Other used items get handled by id, are then removed through Storage, and the row reloads.
	/// The use callback runs for every click, even when the action is none.
	/// </summary>
	void onClickUse()
	{
		if (_useButtonAction == ButtonAction.use)
		{

			if (_item.type == ItemType.missionitem) {
				ShopController.Inst.Close(false);
				MissionPopup.Inst.show(_itemMission);
				return;
			}
			else
			{
				switch(_item.id)
				{
					case "energy_50":
						SceneController.ProcessReward(getDuplicateOfItem() ,RewardParser.makeEnergyReward(50));
						break;
					case "energy_100":
						SceneController.ProcessReward(getDuplicateOfItem() ,RewardParser.makeEnergyReward(100));
						break;
					case "potion_energy":
					case "potion_luck":
					case "potion_coins":
						PotionsController.Inst.addItem(_item, getDuplicateOfItem());
						ShopController.Inst.ItemsRecentlyChanged.Add(_item.id);
						if(_item.id == "potion_coins") {
							activateCoinsOnPortals();
						}
						break;
				}
			}

			//Remove from inventory
			Storage.RemoveInventoryItem(_item.id);

			reload();

			//track use with GA	
			string eventID = "use_item";
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams.Add("type", _item.type);
			eventParams.Add("item", _item.id);
			Track.Event(eventID, eventParams);	

		}

		if(_useButtonCallback != null)
		{
			_useButtonCallback();
		}		
	}

	private void activateCoinsOnPortals() {
		MapController.Inst.addCoinsAgain();
	}
	
	/// <summary>
	/// Both failure callbacks share OnRewardFail, which only rebuilds the row.
	/// </summary>
	private void showRewardedAd()
	{
		KeyValuePair<string,string> extra = new KeyValuePair<string, string>("item", _item.id);

		AdHandler.ShowRewardedAd(
			"shop",
			"NEUTRAL",
			OnRewardGranted,
			OnRewardFail,
			OnRewardFail, extra
		);

	}

	
	private void OnRewardFail()
	{
		reload();
	}

	/// <summary>
	/// In the mini coin shop the buy callback runs instead of a reload.
	/// </summary>
	private void OnRewardGranted()
	{

		Debug.Log("reward: " + _item.reward);
		SceneController.ProcessReward(getDuplicateOfItem(), _item.reward);

		if(_screen == "mini_coin_shop")
		{
			if(_buyButtonCallback != null)
			{
				_buyButtonCallback();
			}
		}
		else
		{
			reload();
		}
	}

	/// <summary>
	/// Removes the listeners that the first Init added.
	/// </summary>
	private void OnDestroy()
	{
		buyButton.onClick.RemoveListener(onClickBuy);
		useButton.onClick.RemoveListener(onClickUse);

	}
}
