/*
 * Bootstraps the editor scene as a singleton and handles app-level actions. Start waits one frame,
 * then launches the server URL setup, loads settings, clears any project and scene data, and shows
 * the welcome panel. Returning to the welcome page and logging out both go through a confirmation
 * panel first. Saving writes the image slide and VR data, and previewing registers a back action
 * that returns to the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static MainManager Instance
    {
        get; private set;
    }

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
    #endregion

    [SerializeField] GameObject degreeGuide;
    IEnumerator Start()
    {
        // Waiting for the end of the first frame means the other singletons have already run their
        // Awake before they are used.
        yield return new WaitForEndOfFrame();
        // The coroutine is started but not awaited, so the settings read and the clears below run
        // while it is still in progress.
        StartCoroutine(ServerUrlHandler.Instance.SetServerUrl());

        SessionHandler.Instance.ReadSettingData();
        SessionHandler.Instance.ClearProjectData();

        SceneComponentHandler.Instance.ClearSceneComponent();

        OpenMain();
    }

    public void OpenMain()
    {
        MainHandler.Instance.InitHandler();
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void ConfirmBackToMain()
    {
        ConfirmationHandler.Instance.ActivePanel(
            "Are you sure want to back to welcome page?\nUnsaved project will be lost.",
            () => BackToMain(),
            confirmButtonColor: true);
    }

    /// <summary>
    /// Project and scene data are cleared before OpenMain, so the welcome panel starts empty.
    /// </summary>
    void BackToMain()
    {
        SessionHandler.Instance.ClearProjectData();
        SceneComponentHandler.Instance.ClearSceneComponent();
        OpenMain();
    }

    public void Logout()
    {
        ConfirmationHandler.Instance.ActivePanel(
            "Are you sure want to logout?\nUnsaved project will be lost.",
            () => ConfirmLogout(),
            confirmButtonColor: true);
    }

    public void ConfirmLogout()
    {
        SessionHandler.Instance.Logout();
        LoadStartScene();
    }

    #region Save & Preview Function
    public void SaveProject()
    {
        // Image slide data is set before WriteVrData writes the VR data.
        SessionHandler.Instance.SetImageSlideData();
        SessionHandler.Instance.WriteVrData();

        ToastMessageHandler.Instance.ActiveToastMessageWithTime("Project has been saved", 2);
    }

    public void PreviewProject()
    {
        if (string.IsNullOrEmpty(SessionHandler.Instance.ProjectDataName))
            return;

        PreviewHandler.Instance.InitHandler();
        // Pressing back from the preview runs MainHandler.SetHandler, which restores the edit
        // panel.
        BackHandler.Instance.AssignBackEvent(new System.Action(MainHandler.Instance.SetHandler));
    }
    #endregion

    public void LoadStartScene()
    {
        SceneLoader.Instance.LoadScene("Start");
    }

    public void SetDegreeGuide(bool isActive)
    {
        degreeGuide.SetActive(isActive);
    }
}
