using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item icons by item id. The art is a blank placeholder sprite named after the item.
/// </summary>
public class ItemsInAtlas : MonoBehaviour
{
    public static ItemsInAtlas Inst;

    private Texture2D _atlas;
    private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

    void Awake()
    {
        Inst = this;
    }

    public Sprite getItemSprite(string a_id)
    {
        Sprite sprite;
        if (!_sprites.TryGetValue(a_id, out sprite))
        {
            if (_atlas == null)
            {
                _atlas = new Texture2D(1024, 1024) { name = "items_atlas" };
            }
            sprite = Sprite.Create(_atlas, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
            sprite.name = a_id;
            _sprites[a_id] = sprite;
        }
        return sprite;
    }
}
