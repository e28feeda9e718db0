using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item catalogue, from Resources/items: one item a line, tab-separated: id, type, price,
/// dollars, reward, land, portal ("-" for none).
/// </summary>
public static class ItemsAndCollections
{
    private static List<CollectionItem> _items = new List<CollectionItem>();

    public static void Load()
    {
        _items = new List<CollectionItem>();
        foreach (string[] f in readTable("items", 7))
        {
            _items.Add(new CollectionItem
            {
                id = f[0],
                type = (ItemType)Enum.Parse(typeof(ItemType), f[1]),
                price = int.Parse(f[2]),
                dollars = f[3] == "-" ? string.Empty : f[3],
                reward = f[4],
                land = f[5] == "-" ? -1 : int.Parse(f[5]),
                portal = f[6] == "-" ? -1 : int.Parse(f[6])
            });
        }
    }

    /// <summary>
    /// The rows of a tab-separated resource with a_columns fields; lines starting with # are
    /// comments.
    /// </summary>
    internal static List<string[]> readTable(string a_resource, int a_columns)
    {
        List<string[]> rows = new List<string[]>();
        foreach (string line in Resources.Load<TextAsset>(a_resource).text.Split('\n'))
        {
            string[] fields = line.Trim().Split('\t');
            if (fields.Length == a_columns && !line.StartsWith("#"))
            {
                rows.Add(fields);
            }
        }
        return rows;
    }

    public static CollectionItem getItem(string a_id)
    {
        return _items.Find(i => i.id == a_id);
    }

    public static List<CollectionItem> getItemsOfType(ItemType a_type)
    {
        return _items.FindAll(i => i.type == a_type);
    }

    /// <summary>
    /// The collectables of a land (-1: the current land, -2: all lands); with a_collected only those
    /// the player holds.
    /// </summary>
    public static int getCollectionItemsCount(bool a_collected, int a_land = -1)
    {
        int land = a_land == -1 ? Storage.CurrentLand : a_land;
        int count = 0;
        foreach (CollectionItem item in getItemsOfType(ItemType.collectable))
        {
            if (item.land >= 0 && (land == -2 || item.land == land) && (!a_collected || Storage.CountInventoryItem(item.id) > 0))
            {
                count++;
            }
        }
        return count;
    }
}
