using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Check scene name is exist
    /// change to loading screen scene
    /// and "remember" the name of scene to load
    /// </summary>
    /// <param name="sceneName">Name of target scene</param>
    public void LoadScene(string sceneName)
    {
        if (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            Debug.LogWarning("Scene name is not available");
            return;
        }

        StaticData.sceneToLoad = sceneName;

        LoadLoadingScene();
    }

    /// <summary>
    /// Load "Loading" scene
    /// </summary>
    private void LoadLoadingScene()
    {
        SceneManager.LoadScene("Loading");
    }

}
