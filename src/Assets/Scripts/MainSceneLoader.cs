/*
 * Loads scene index 1 in the background while a loading bar creeps toward the load progress, and
 * lets the new scene activate only after the bar has shown at least 90 percent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class MainSceneLoader : MonoBehaviour {
	public GameObject loadingBar;

	private float targetFill = 0f;
	private bool readyForSceneActivation = false;

	private void Start(){
		readyForSceneActivation = false;
		StartCoroutine(AsynchronousLoad(1));
	}

	IEnumerator AsynchronousLoad(int sceneIndex){
		yield return null;

		AsyncOperation ao = SceneManager.LoadSceneAsync (sceneIndex);
			
		// With activation held off, Unity stops progress at 0.9, so the scene only switches once
		// both the load and the bar are there.
		ao.allowSceneActivation = false;

		while (!ao.isDone) {
			targetFill = ao.progress;

			if (targetFill >= 0.9f && readyForSceneActivation) {
				ao.allowSceneActivation = true;
			}

			yield return null;
		}
	}

	void Update()
	{
		if (loadingBar.GetComponent<Image>().fillAmount >= 0.9f)
		{
			loadingBar.GetComponent<Image>().fillAmount = 1;
			readyForSceneActivation = true;
		}
		if (targetFill > loadingBar.GetComponent<Image>().fillAmount)
		{
			// At 0.01 per frame the bar needs about 90 frames to reach 0.9, after which it snaps
			// to full.
			loadingBar.GetComponent<Image>().fillAmount += 0.01f;

		}
	}
	
}
