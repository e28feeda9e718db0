/*
 * Offers to continue a lost match in exchange for a rewarded ad. Init stores the cancel and
 * keep-playing callbacks, shows the retry button only when a "NEUTRAL" rewarded ad is ready, picks
 * the caption key by whether treasure is involved, and shows the popup. A granted reward hides the
 * popup and runs the keep-playing callback; closing it, or either ad failure outcome, hides it and
 * runs the cancel callback.
 */
using TMPro;
using UnityEngine;

namespace Match3
{
    public class Match3RetryPopup : MonoBehaviour
    {
        public GameObject RetryButton;
        public TextMeshProUGUI Caption;

        private System.Action _cancelCallback;
        private System.Action _keepPlayingCallback;

        public void Init(bool a_hasTreasure, System.Action a_cancelCallback, System.Action a_keepPlayingCallback)
        {
            _cancelCallback = a_cancelCallback;
            _keepPlayingCallback = a_keepPlayingCallback;

            RetryButton.SetActive(FGLEnhance.IsRewardedAdReady("NEUTRAL"));

            if (a_hasTreasure)
            {
                Caption.text = Assets.SimpleLocalization.Scripts.Translations.translate("match3_retry2");
            }
            else
            {
                Caption.text = Assets.SimpleLocalization.Scripts.Translations.translate("match3_retry");
            }
            gameObject.SetActive(true);
        }

        public void OnCloseButton()
        {
            GetComponent<PopupEffect>().disableWithCallback(_cancelCallback, playSound: false);
        }

        public void OnRetryButton()
        {
            // The same handler serves both failure outcomes, so each of them behaves like the
            // close button.
            AdHandler.ShowRewardedAd("match3_game_retry", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
        }

        private void OnRewardFail()
        {
            OnCloseButton();
        }

        private void OnRewardGranted()
        {
            GetComponent<PopupEffect>().disableWithCallback(_keepPlayingCallback, playSound: false);
        }
    }
}
