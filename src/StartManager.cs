/*
 * Entry point of the start scene. After the first frame it starts the server URL setup and loads
 * the saved settings. It then opens the sign-in panel when no token is stored, or loads the main
 * scene when one is. It also opens the sign-up panel, with back leading to sign-in.
 */
using System.Collections;
using UnityEngine;

public class StartManager : MonoBehaviour
{
    public static StartManager Instance { get; private set; }

    private void Awake()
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

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        // The URL coroutine is started but not awaited; the settings are read right after it
        // begins.
        StartCoroutine(ServerUrlHandler.Instance.SetServerUrl());
        SessionHandler.Instance.ReadSettingData();

        if (string.IsNullOrEmpty(SessionHandler.Instance.CurrentUserData.token))
        {
            OpenLogin();
        }
        else
        {
            LoadMainScene();
        }
    }

    public void OpenLogin()
    {
        LoginHandler.Instance.InitHandler();
        // Sign-in is the root panel, so it gets no back action.
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenRegister()
    {
        RegisterHandler.Instance.InitHandler();
        BackHandler.Instance.AssignBackEvent(OpenLogin);
    }

    public void LoadMainScene()
    {
        SceneLoader.Instance.LoadScene("Main");
    }
}
