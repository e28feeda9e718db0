using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SubShopController : MonoBehaviour
{
	public ItemType[] itemTypes;

	public GameObject ShopEntryPrefab;
	
	/// <summary>
	/// Destroy is deferred, so old and new entries coexist as children until the frame ends.
	/// </summary>
	public void Reload()
	{

		//Remove old entries
		foreach (Transform trans in transform)
		{
			Destroy(trans.gameObject);
		}

		loadItems();
	}

	private void loadItems()
	{
		
		List<CollectionItem> bigList = new List<CollectionItem>();

		// Once any requested type is missionitem, this flag applies to the inventory counts of
		// every type in the list.
		bool showMissionItems = false;

		foreach (ItemType itemType in itemTypes)
		{
			ItemType type = itemType;
			if (type == ItemType.missionitem)
			{
				//missionitems are in the normal collectable storage section
				type = ItemType.collectable;
				showMissionItems = true;
			}

			List<CollectionItem> items = ItemsAndCollections.getItemsOfType(itemType);

			bigList.AddRange(items);
		}

		foreach (CollectionItem item in bigList)
		{
			int invAmt = Storage.CountInventoryItem(item.id, showMissionItems);
			

			if (item.type == ItemType.missionitem && invAmt < 1)
			{
				//Skip mission items not in inventory not bought from shop (which should never happen, or would show non-mission items)
				continue;
			}

			// Entries appear if priced or owned. Reload is passed as the buy callback, so the list
			// rebuilds after each purchase.
			if (item.hasPrice || invAmt > 0)
			{

				GameObject obj = Instantiate(ShopEntryPrefab, transform);
				obj.GetComponent<ShopEntryController>().Init(item, "shop", null, Reload);
			}

		}
		

	}


}
