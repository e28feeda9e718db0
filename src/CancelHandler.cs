/*
 * Shows a cancel or error panel for the update flow. Show stores the UpdateHandler it is given,
 * picks the message and back-button label from translation keys that depend on the CancelState,
 * and shows or hides the skip button. SkipUpdate passes the choice to the stored handler's Skip,
 * so Show must run before it. Close reloads the update scene instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class CancelHandler : MonoBehaviour
{
	public TextMeshProUGUI Text;
	public TextMeshProUGUI BackButton;

	public GameObject SkìpButton;

	private UpdateHandler _UpdateHandler;

	/// <summary>
	/// States ending in Allow show the skip button and those ending in Block hide it. The
	/// connectivity states label the back button as retry.
	/// </summary>
	public enum CancelState
	{
		UserCancelBlock,
		UserCancelAllow,

		ConnectivityErrorAllow,
		ConnectivityErrorBlock,

		NoStarterPackBlock
	};

	public void Show(UpdateHandler a_UpdateHandler, CancelState a_state)
	{
		_UpdateHandler = a_UpdateHandler;
		
		switch (a_state) {
			case CancelState.UserCancelBlock:
				Text.text = Translations.translate("update_cancel_UserCancelBlock");
				BackButton.text = Translations.translate("update_cancel_back");
				SkìpButton.SetActive(false);
				break;
			case CancelState.UserCancelAllow:
				Text.text = Translations.translate("update_cancel_UserCancelAllow");
				BackButton.text = Translations.translate("update_cancel_back");
				SkìpButton.SetActive(true);
				break;
			case CancelState.ConnectivityErrorAllow:
				Text.text = Translations.translate("update_cancel_ConnectivityErrorAllow");
				BackButton.text = Translations.translate("update_button_retry");
				SkìpButton.SetActive(true);
				break;
			case CancelState.ConnectivityErrorBlock:
				Text.text = Translations.translate("update_cancel_ConnectivityErrorBlock");
				BackButton.text = Translations.translate("update_button_retry");
				SkìpButton.SetActive(false);
				break;
			case CancelState.NoStarterPackBlock:
				Text.text = Translations.translate("update_cancel_NoStarterPackBlock");
				BackButton.text = Translations.translate("update_cancel_back");
				SkìpButton.SetActive(false);
				break;
		}

		// The panel is activated last, once its labels and skip button are already set.
		gameObject.SetActive(true);
	}

	public void SkipUpdate()
	{
		_UpdateHandler.Skip();
	}

	public void Close()
	{
		SceneManager.LoadScene("update");
	}
}
