/*
 * Returns to the map or offers a rewarded ad to replay the digging scene. A granted reward reloads
 * that scene, and either failure callback closes the popup to the map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RetryPopup : MonoBehaviour
{
    public void OnCloseButton() 
    {
        GetComponent<PopupEffect>().disableWithCallback(() => { SceneManager.LoadScene("map"); });
	}

    public void OnRetryButton() 
    {
        AdHandler.ShowRewardedAd("digger_game_retry", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    }

    private void OnRewardFail()
    {
        OnCloseButton();
    }

    private void OnRewardGranted()
    {
        SceneManager.LoadScene("minigame_digger");
    }
}
