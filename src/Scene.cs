using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A portal's playing field. It loads the scene's items from the land's content in the data folder
/// (land{N}/scene{NN}.txt: a line an item, tab-separated: id, type, atlas x, y, width, height,
/// rotated, scene x, y; the first line is the background), shows them in the 1200-wide scene space
/// (scene y counts down from the top, 100 scene pixels a world unit), picks the items to find and
/// turns taps into finds or wrong taps.
/// </summary>
public class Scene : MonoBehaviour
{
    public const float PIXELS_PER_UNIT = 100.0f;
    public const int SCENE_WIDTH = 1200;
    public const int SCENE_HEIGHT = 1648;

    public static Scene Inst;

    public GameObject IngameElementPrefab;

    internal bool locked;
    internal bool IgnoreNextClick;

    internal Item Background;
    internal List<Item> Items = new List<Item>();
    internal List<Item> ItemsToFind = new List<Item>();

    private Dictionary<Item, GameObject> _itemObjects = new Dictionary<Item, GameObject>();
    private HiddenObjectGame _game;

    public void Init(int a_scene, int a_land, HiddenObjectGame a_game, PlayMode a_playMode, float a_difficulty, int a_itemsToSearch)
    {
        Inst = this;
        _game = a_game;
        loadItems(a_scene, a_land);

        Background.Mirror(a_playMode == PlayMode.mirror);
        _itemObjects[Background] = show(Background);
        foreach (Item item in Items)
        {
            item.Mirror(a_playMode == PlayMode.mirror);
            _itemObjects[item] = show(item);
        }
        pickItemsToFind(a_difficulty, a_itemsToSearch);

        GameObject element = Instantiate(IngameElementPrefab, transform);
        element.GetComponent<IngameElement>().Init(a_game);
    }

    private void loadItems(int a_scene, int a_land)
    {
        string file = DiskUtils.PersistentDataPath + "land" + a_land + "/scene" + a_scene.ToString("D2") + ".txt";
        Texture2D texture = new Texture2D(2048, 2048) { name = "land" + a_land + "_scene" + a_scene.ToString("D2") };
        Items = new List<Item>();
        foreach (string line in File.ReadAllLines(file))
        {
            string[] f = line.Split('\t');
            if (f.Length < 9)
            {
                continue;
            }
            Item item = new Item
            {
                id = f[0],
                type = f[1],
                atlasRect = new Rect(int.Parse(f[2]), int.Parse(f[3]), int.Parse(f[4]), int.Parse(f[5])),
                rotated = f[6] == "1",
                x = int.Parse(f[7]),
                y = int.Parse(f[8]),
                texture = texture,
                backgroundItem = Background
            };
            if (Background == null)
            {
                Background = item;
            }
            else
            {
                Items.Add(item);
            }
        }
    }

    /// <summary>
    /// Sorted from the largest to the smallest, the window of candidates moves toward the small end
    /// as the difficulty rises; the items to find are drawn from it.
    /// </summary>
    private void pickItemsToFind(float a_difficulty, int a_count)
    {
        List<Item> bySize = new List<Item>(Items);
        bySize.Sort((a, b) => b.size().CompareTo(a.size()));
        int count = Mathf.Min(a_count, bySize.Count);
        int slack = Mathf.Min(5, bySize.Count - count);
        int start = Mathf.RoundToInt(Mathf.Clamp01(a_difficulty) * (bySize.Count - count - slack));
        List<Item> pool = bySize.GetRange(start, count + slack);
        ItemsToFind = new List<Item>();
        while (ItemsToFind.Count < count)
        {
            Item item = pool[Random.Range(0, pool.Count)];
            pool.Remove(item);
            ItemsToFind.Add(item);
        }
    }

    private GameObject show(Item a_item)
    {
        GameObject go = a_item.ItemSprite();
        go.transform.SetParent(transform, false);
        go.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
        go.GetComponent<SpriteRenderer>().sprite.name = a_item.type;
        Rect rect = a_item.sceneRect;
        // A top-left pivot, or a top-right one flipped, puts the sprite right and down of its position.
        go.transform.position = new Vector3(rect.xMin / PIXELS_PER_UNIT, (SCENE_HEIGHT - rect.yMin) / PIXELS_PER_UNIT, a_item == Background ? 1 : 0);
        return go;
    }

    /// <summary>
    /// The world point at the middle of an item.
    /// </summary>
    internal Vector3 WorldCenter(Item a_item)
    {
        Vector2 center = a_item.sceneRect.center;
        return new Vector3(center.x / PIXELS_PER_UNIT, (SCENE_HEIGHT - center.y) / PIXELS_PER_UNIT, 0);
    }

    void Update()
    {
        // A tap counts when it is released, after the UI has had it.
        if (!Input.GetMouseButtonUp(0))
        {
            return;
        }
        if (IgnoreNextClick)
        {
            IgnoreNextClick = false;
            return;
        }
        // A release on a button over the scene belongs to the button.
        if (locked || EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 point = new Vector2(world.x * PIXELS_PER_UNIT, SCENE_HEIGHT - world.y * PIXELS_PER_UNIT);
        Item hit = ItemsToFind.Find(i => !i.isFound && i.sceneRectExtended.Contains(point));
        if (hit == null)
        {
            _game.errorTouch();
            return;
        }
        hit.isFound = true;
        SendItemFlyingOff(_itemObjects[hit]);
        _game.itemFound(hit);
        if (ItemsToFind.TrueForAll(i => i.isFound))
        {
            _game.LevelDone();
        }
    }

    /// <summary>
    /// The first item still to find, or null.
    /// </summary>
    internal Item NextItemToFind()
    {
        return ItemsToFind.Find(i => !i.isFound);
    }

    /// <summary>
    /// Flies the object up off the scene, shrinking, and destroys it.
    /// </summary>
    public void SendItemFlyingOff(GameObject a_object)
    {
        Vector3 target = new Vector3(SCENE_WIDTH / 2 / PIXELS_PER_UNIT, (SCENE_HEIGHT + 200) / PIXELS_PER_UNIT, 0);
        a_object.transform.DOScale(0.0f, 0.8f).SetEase(Ease.InQuad);
        a_object.transform.DOMove(target, 0.8f).SetEase(Ease.InBack).OnComplete(() => Destroy(a_object));
    }
}
