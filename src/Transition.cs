/*
 * Plays a fill wipe between scenes. LoadScene records the active scene and the target, then loads
 * the Transition scene additively. Its Start fills the image over 0.5 s, then unloads the old
 * scene and adds the next one. After a further 0.5 s it empties the image over 1 s and unloads
 * itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Transition : MonoBehaviour
{
	public Image FillerImage;
	
	public static string nextScene = "map";
	internal static string currentScene = string.Empty;

	// Use this for initialization
	void Start () {

		float speed = 0.5f;

		FillerImage.fillAmount = 0;
		FillerImage.DOFillAmount(1, speed).SetEase(Ease.Linear);

		SoundController.playSound("woosh");

		DOVirtual.DelayedCall(speed, loadScene);
	}

	private void loadScene()
	{
		SceneManager.UnloadSceneAsync(currentScene);
		SceneManager.LoadScene(nextScene, LoadSceneMode.Additive);
		
		float speed = 1f;

		FillerImage.DOFillAmount(0, speed).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(delegate() {

			SceneManager.UnloadSceneAsync("Transition");

		});
	}

	internal static void LoadScene(string a_scene) {
		nextScene = a_scene;
		currentScene = SceneManager.GetActiveScene().name;
		SceneManager.LoadScene("Transition", LoadSceneMode.Additive);
		
	}
}
