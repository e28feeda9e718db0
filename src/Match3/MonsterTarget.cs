/*
 * Shows the goal for one piece type: how many pieces remain and, once met, a prize with an
 * optional coin reward. Init sets the required count from the index. Each Add, called when a flown
 * piece arrives, counts one piece and punches the icon. Reaching the count switches to the prize
 * sprite and adds the coin value to Storage.Coins.
 */
namespace Match3
{
	using UnityEngine;
	using DG.Tweening;
	using UnityEngine.UI;
	using TMPro;
	public class MonsterTarget : MonoBehaviour
	{
        public Image Image;
        public TextMeshProUGUI Collected;
        public Sprite Chest;
        public TextMeshProUGUI CoinValue;
        public TextMeshProUGUI CoinValueShadow;

        BoardController.Sprites _itemSprite;

        public const int keys_needed = 25;
        
        Tween _revertCall;

        int _needed;
        int _collected;
        internal bool IsDone;
        int _index;
        public int _coinValue;
        
        public void Init(BoardController.Sprites a_itemSprite, int a_index, int a_coinValue = 0) {
			_itemSprite = a_itemSprite;
			_index = a_index;
			_coinValue = a_coinValue;
			CoinValue.gameObject.SetActive(false);
			CoinValueShadow.gameObject.SetActive(false);
			// An index with no case leaves _needed at 0, so the first Add completes the goal.
			switch (_index) {
			case 0:
			case 1:
			case 2:
				_needed = 100;
				break;
			case 3:
				_needed = 80;
				break;
			case 4:
				_needed = 40;
				break;
			case 5:
				_needed = 40;
				break;
			case BoardController.KEYPIECE:
				_needed = keys_needed;
				break;
			}

            Image.sprite = _itemSprite.normal;
			updateLabel ();
		}

		void updateLabel () {
			// The remaining count never goes below 0. For example, 40 needed and 12 collected
			// shows 28.
			Collected.text = string.Empty + Mathf.Max(_needed - _collected, 0);
		}
        
        public void Add() {
			if (IsDone) {
				return;
			}

			// Cancels the pending revert and any running image tweens, so quick arrivals restart
			// the punch from scale 2.
			if (_revertCall != null) {
				_revertCall.Kill ();
			}
			Image.DOKill ();

			_collected++;
			updateLabel ();
            if (_collected >= _needed) {
                IsDone = true;

				Image.sprite = _itemSprite.prize;
				// The scale is reset because DOKill can stop a punch partway through.
				Image.transform.localScale = new Vector3(1, 1, 1);
				Image.transform.DOScale(1.05f, 0.5f).SetLoops(-1, LoopType.Yoyo);
				Collected.gameObject.SetActive(false);
				Vector2 p = Image.rectTransform.localPosition;
				p.y = 8;
				Image.rectTransform.localPosition = p;
			
				if (_coinValue > 0) {
					CoinValue.text = string.Empty + _coinValue;
					CoinValueShadow.text = string.Empty + _coinValue;
					CoinValue.gameObject.SetActive(true);
					CoinValueShadow.gameObject.SetActive(true);
					SoundController.playSound ("money", 1, -1, 0, 0, 1, 0);

					Storage.Coins += _coinValue;
				} else {
					SoundController.playSound ("money", 1, -1, 0, 0, 1, 0);
				}
			} else {
				SoundController.playSound ("splash", 1, -1, 0, 0, 1, 4);
				Image.sprite = _itemSprite.selected;
                
				Image.rectTransform.localScale = new Vector3(2, 2, 2);
				Image.rectTransform.DOScale(1f, 0.1f).OnComplete(afterAdding);
			}
		}

		/// <summary>
		/// Runs when the punch ends and is skipped once the goal is met.
		/// </summary>
		void afterAdding () {
			if (IsDone) {
				return;
			}
            
			// Stored in _revertCall so the next Add can cancel the revert.
			_revertCall = DOVirtual.DelayedCall (1f, setToNormal);
		}

		void setToNormal () {
			// This keeps a late revert from covering the prize sprite.
			if (!IsDone) {
				Image.sprite = _itemSprite.normal;
			}
		}
    }
}
