/*
 * Draws one cell of the digging grid and handles taps on it. Init picks the cell's look from its
 * grid position. Border cells get fence sprites, while the extra row past Size.y and about one in
 * ten inner cells become fixed ground. The rest become diggable and are counted in
 * DiggingGame.tileCount. Each tap on a diggable cell lowers its level by one, and at zero the cell
 * asks DiggingGame.OpenTile for its reward letter and shows the matching prize, sound and
 * particles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DigTile : MonoBehaviour, IPointerDownHandler
{
    public Sprite[] Tiles;
    public Image Image;
    public Image Prize;
    public Sprite fence_l;
    public Sprite fence_r;
    public Sprite fence_t;
    public Sprite fence_b;
    public Sprite fence_tl;
    public Sprite fence_tr;
    public Sprite fence_bl;
    public Sprite fence_br;
    public Sprite tree;
    public Sprite Key;
    public Sprite Chest;
    public Sprite Monster;

    /// <summary>
    /// Indexes Tiles and also counts the taps left; with four Tiles a cell starts at 3 and opens on
    /// the third tap.
    /// </summary>
    private int _level;
    /// <summary>
    /// Set for fixed cells and once a cell is opened, so OnTap ignores them from then on.
    /// </summary>
    private bool done = false;

    [HideInInspector] public DiggingGame DiggingGame;
    [HideInInspector] internal Vector2 Position;
    internal Vector2 Size;

    public void Init() 
    {
        bool isFence = true;
        bool forceTree = false;
        // DiggingGame builds one row more than Size.y, so this catches that row before any fence
        // check and gives it the last dig sprite instead of a fence.
        if (Position.y > Size.y -1)
        {
            Image.sprite = Tiles[Tiles.Length -1];
        }
        else if (Position.x == 0) 
        {
            if (Position.y == 0)
            {
                Image.sprite = fence_tl;
            }
            else if (Position.y == Size.y - 1)
            {
                Image.sprite = fence_bl;
            }
            else
            {
                Image.sprite = fence_l;
            }
        }
        else if (Position.x == Size.x-1)
        {
            if (Position.y == 0)
            {
                Image.sprite = fence_tr;
            }
            else if (Position.y == Size.y - 1)
            {
                Image.sprite = fence_br;
            }
            else
            {
                Image.sprite = fence_r;
            }
        }
        else if (Position.y == 0)
        {
            Image.sprite = fence_t;
        }
        else if (Position.y == Size.y - 1)
        {
            Image.sprite = fence_b;
        }
        else if (Random.value < 0.1f)
        {
            // Inner cells become fixed ground with a tree about 10% of the time.
            Image.sprite = Tiles[Tiles.Length - 1];
            forceTree = true;
        }
        else
        {
            isFence = false;
        }

        if (isFence)
        {
            done = true;
            // Fixed cells show a tree 40% of the time, or always when they are inner tree cells.
            if (Random.value < 0.4f || forceTree)
            {
                Prize.sprite = tree;
            }
            else 
            {
                Prize.enabled = false;
            }
        }
        else 
        {
            _level = Tiles.Length - 1;
            Image.sprite = Tiles[_level];
            Prize.enabled = false;
            // Only diggable cells are counted; DiggingGame draws its reward turns from this total,
            // so every Init must run before that happens.
            DiggingGame.tileCount++;
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        OnTap();
    }

    public void OnTap()
    {
        if (done)
        {
            return;
        }
        // IsGameOver stays true until the intro banner finishes and again after a win or loss, so
        // taps do nothing in those phases.
        if (DiggingGame.IsGameOver)
        {
            return;
        }
        bool playShovelSound = true;
        _level--;
        Image.sprite = Tiles[_level];
        if (_level == 0)
        {
            done = true;
            string reward = DiggingGame.OpenTile();
            Prize.enabled = true;
            switch (reward)
            {
                case "M":
                    Prize.sprite = Monster;
                    break;
                case "K":
                    Prize.sprite = Key;
                    break;
                case "C":
                    Prize.sprite = Chest;
                    break;
                default:
                    Prize.enabled = false;
                    break;
            }
            // A monster leaves playShovelSound true, so its sound plays together with the shovel
            // sound; key and chest play the bell instead.
            if (reward == "M")
            {
                Prize.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                SoundController.playSound("monster");
            }
            if (reward == "C" || reward == "K")
            {
                Prize.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                SoundController.playSound("bell");
                DiggingGame.DoFoundParticles(transform.position);
                playShovelSound = false;
            }
        }

        if (playShovelSound)
        {
            string sfx = "shovel";
            float sndpitch = Random.Range(0.9f, 1.1f);
            SoundController.playSound(sfx, 1, -1, 0, 0, sndpitch);
            DiggingGame.DoParticles(this.transform.position);
        }
    }
}
