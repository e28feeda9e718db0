/*
 * Spawns a collectible element bonus at a random spot in the scene. Init picks one of five element
 * ids, loads its sprite, positions and hides it, then schedules Show after a random delay. The
 * element fades in, stays visible for a while, and fades out unless it is tapped. A tap stores the
 * element, reports it to HiddenObjectGame for the end screen, and sends it flying off. Init must
 * run before Show or a tap can work.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class IngameElement : MonoBehaviour
{
    public Sprite ELEMENT_AIR;
    public Sprite ELEMENT_EARTH;
    public Sprite ELEMENT_FIRE;
    public Sprite ELEMENT_VOID;
    public Sprite ELEMENT_WATER;

    public ParticleSystem Sparks;
    public ParticleSystem Win;

    private Sprite sprite;
    private SpriteRenderer spriteRenderer;
    private HiddenObjectGame _hiddenObjectGame;

    private float duration = 5.0f;
    private string element_id = string.Empty;
    private bool _canTap = true;

    public void Init(HiddenObjectGame a_hiddenObjectGame)
    {
        _hiddenObjectGame = a_hiddenObjectGame;
        spriteRenderer = GetComponent<SpriteRenderer>();

        // The int overload of Random.Range excludes its upper bound, so values run from 0 to 4,
        // one per case.
        switch (UnityEngine.Random.Range(0, 5))
        {
            case 0: element_id = "element_air"; break;
            case 1: element_id = "element_earth"; break;
            case 2: element_id = "element_fire"; break;
            case 3: element_id = "element_void"; break;
            case 4: element_id = "element_water"; break;
        }

        spriteRenderer.sprite = ItemsInAtlas.Inst.getItemSprite(element_id);
        sprite = spriteRenderer.sprite;

        // Insetting by the sprite's half extents keeps the whole sprite inside a 12 by 16.48 world
        // area.
        float x = UnityEngine.Random.Range(sprite.bounds.extents.x, 12.0f - sprite.bounds.extents.x);
        float y = UnityEngine.Random.Range(sprite.bounds.extents.y, 16.48f - sprite.bounds.extents.y);
        Vector3 newPos = new Vector3(x, y, -1);

        this.transform.position = newPos;
        this.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        this.gameObject.SetActive(false);

        // The int overload gives a whole-second delay from 10 to 39.
        DOVirtual.DelayedCall(UnityEngine.Random.Range(10, 40), Show);
    }

    void OnMouseDown()
    {
        // Guards against double taps; the collider is also removed below.
        if (!_canTap) { return; }
        _canTap = false;
        
        // Stops the fade-out so Hide does not run on the flying object.
        DOTween.Kill(spriteRenderer);
        // Keeps the same tap from also being handled as a scene click.
        Scene.Inst.IgnoreNextClick = true;

        SoundController.playSound("correct", 1, -1.0f, 0.0f, 0.0f, 1.0f);

        Storage.AddElement(element_id);
        Win.Play(true);
        _hiddenObjectGame.element_id_found = element_id;

        DestroyImmediate(GetComponent<CircleCollider2D>());

        Scene.Inst.SendItemFlyingOff(gameObject);
     }

    private void Show()
    {
        spriteRenderer.color = new Color(1f, 1f, 1f, 0);
        this.gameObject.SetActive(true);
        spriteRenderer.DOFade(0.9f, 1f);
        // The fade-out starts 7 seconds (2 plus duration) after Show, so the element stays fully
        // shown for about 6 seconds after its 1-second fade-in.
        spriteRenderer.DOFade(0, 1f).SetDelay(2 + duration).OnComplete(Hide);
        Sparks.Play();
    }

    private void Hide()
    {
        this.gameObject.SetActive(false);
    }

}
