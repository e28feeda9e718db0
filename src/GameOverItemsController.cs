/*
 * Sets up one game-over reward row: the cross shows only when the goal was missed, and zero coins
 * keeps the chest visible with placeholder text instead of a coin count.
 */
using UnityEngine.UI;

public class GameOverItemsController : UnityEngine.MonoBehaviour
{
  public Image Chest;
  public Image Coin;
  public Image Item;
  public Image Cross;
  public TMPro.TextMeshProUGUI Value;


  public void Init(UnityEngine.Sprite a_itemSprite, int a_coins, bool a_achieved)
  {
    this.Cross.gameObject.SetActive(!a_achieved);
    this.Item.sprite = a_itemSprite;
    if (a_coins == 0)
    {
      Value.text = ">>>";
      this.Coin.gameObject.SetActive(false);
    }
    else
    {
      this.Chest.gameObject.SetActive(false);
      Value.text = "" + a_coins;
    }
  }
}
