using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class StartScreenController : MonoBehaviour
{
	private void Start () {

		Debug.Log("StartScreen");

		GameController.Init();

		SceneManager.LoadScene("map");
		
	}

	private void Update () {
	
	}
}
