using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class StartScreenController : MonoBehaviour
{
	private void Start () {

		Debug.Log("StartScreen");

		// Runs before any sound or scene load.
		GameController.Init();

		// The music starts with the game and loops on through every scene.
		if (!SoundController.isSoundPlaying("music"))
		{
			SoundController.playSound("music", -1, SettingsScreen.StoredMusicVolume);
		}

		SceneManager.LoadScene("map");
		
	}

	private void Update () {
	
	}
}
