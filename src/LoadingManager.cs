/*
 * Loads the scene named in StaticData.sceneToLoad in the background and fills the loading bar from
 * its progress every frame until the load finishes. It waits for the end of the first frame before
 * reading the name and starting the load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using NReco.VideoConverter;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
	public Image loadingBar;

	string sceneNameToLoad;
	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		sceneNameToLoad = StaticData.sceneToLoad;
		StartCoroutine(LoadYourAsyncScene());
	}

	IEnumerator LoadYourAsyncScene()
	{
		// The Application loads the Scene in the background as the current Scene runs.
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneNameToLoad);

		// Wait until the asynchronous scene fully loads
		while (!asyncLoad.isDone)
		{
			loadingBar.fillAmount = asyncLoad.progress;
			
			yield return null;
		}
	}
}
