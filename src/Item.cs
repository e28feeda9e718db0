/*
 * Holds one hidden item's cut from the atlas and its placement in the scene. Scene coordinates use
 * twice the atlas pixel size. Mirror must be called to compute sceneRect, and setting sceneRect
 * also refreshes sceneRectExtended, padded by 10 units on each side. ItemSprite and rawSprite both
 * build sprites from the shared atlas texture.
 */
using UnityEngine;

public class Item
{
    public string id = string.Empty;
    public string type = string.Empty;

    public Rect atlasRect;
    public bool rotated;
    public int x;
    public int y;
    public Texture2D texture;

    public Item backgroundItem;

    private bool _isMirror = false;
    private Rect _sceneRect;
    public Rect sceneRectExtended;

    internal bool isFound;

    public GameObject ItemSprite(bool a_centerPivot = false)
    {
        // The pivot is top left, or top right when mirrored; a centred pivot on request overrides
        // both.
        Vector2 pivot = new Vector2(0.0f, 1.0f);
        if(_isMirror)
        {
            pivot.x = 1.0f;
        }
        if(a_centerPivot)
        {
            pivot = new Vector2(0.5f, 0.5f);
        }
        GameObject go = new GameObject();
        go.name = id;
       
        SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Sprite.Create(texture, atlasRect, pivot);
        if(_isMirror)
        {
            spriteRenderer.flipX = true;
        }
       
        if (rotated)
        {
            spriteRenderer.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
        }

        return go;
    }

    /// <summary>
    /// Unlike ItemSprite, this ignores mirroring and rotation.
    /// </summary>
    public Sprite rawSprite(bool a_centerPivot)
    {
        Vector2 pivot = new Vector2(0.0f, 1.0f);
        if (a_centerPivot)
        {
            pivot = new Vector2(0.5f, 0.5f);
        }
        return Sprite.Create(texture, atlasRect, pivot);
    }

    public Rect sceneRect
    {
        get { return _sceneRect; }
        // For example, a rect at (100, 200) sized 50 by 40 gives an extended rect at (90, 190)
        // sized 70 by 60.
        set
        {
            _sceneRect = value;
            sceneRectExtended = _sceneRect;
            sceneRectExtended.xMin -= 10;
            sceneRectExtended.xMax += 10;
            sceneRectExtended.yMax += 10;
            sceneRectExtended.yMin -= 10;
        } 
    }

    private void updateSceneRect()
    {
        sceneRect = new Rect(x, y, atlasRect.width * 2, atlasRect.height * 2);
    }

    /// <summary>
    /// Mirror(false) leaves x unchanged, while true reflects x across the scene width using the
    /// doubled width; e.g. x 100 with atlas width 30 becomes SCENE_WIDTH minus 160. Either way
    /// sceneRect is recomputed.
    /// </summary>
    internal void Mirror(bool a_isMirror)
    {
	    _isMirror = a_isMirror;
	    if(_isMirror)
	    {
		    x = (Scene.SCENE_WIDTH - x) - ((int)atlasRect.width * 2);
	    }
	    updateSceneRect();
    }

    /// <summary>
    /// Area in atlas pixels, not scene units.
    /// </summary>
    public float size()
    {
        return atlasRect.width * atlasRect.height;
    }
}
