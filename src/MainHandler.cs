/*
 * Controls the main editor panel as a singleton. It switches between the welcome content and the
 * edit content, sets the header text, and keeps one of two component tabs (scene or hotspot)
 * selected. Both content switches reinitialise ProjectHandler and raise a panel event. Opening a
 * tab requires a loaded project name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainHandler : PanelObject
{
    #region SINGLETON PATTERN
    public static MainHandler Instance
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
            // A second instance removes only this component; its GameObject is left in place.
            Destroy(this);
        }
    }
    #endregion

    [SerializeField] GameEvent OnWelcomePanel;
    [SerializeField] GameEvent OnEditPanel;

    [SerializeField] GameObject content_Start;
    [SerializeField] List<GameObject> content_Edit;
    [SerializeField] Text text_EditModeHeader;

    [SerializeField] ComponentTab sceneComponentTab;
    [SerializeField] ComponentTab hotspotComponentTab;
    ComponentTab currentComponentTab;

    [SerializeField] GameEvent OnActiveMain;
    [SerializeField] GameEvent OnActiveEdit;

    public void DeselectAllTab()
    {
        sceneComponentTab.OnDeselect();
        hotspotComponentTab.OnDeselect();
    }

    public void InitHandler()
    {
        SetOverlayToPanelHandler();
        OnActiveMain.Raise();

        OpenContentStart();
    }

    public void SetHandler()
    {
        SetOverlayToPanelHandler();

        OnActiveEdit.Raise();

        // Passing null as the back event leaves the editor with no back action registered.
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenSceneComponent()
    {
        // No tab opens until a project name is set, so a tab request made from the welcome state
        // is ignored.
        if (string.IsNullOrEmpty(SessionHandler.Instance.ProjectDataName))
            return;

        SetCurrentComponentTab(sceneComponentTab);
    }

    public void OpenHotspotComponent()
    {
        if (string.IsNullOrEmpty(SessionHandler.Instance.ProjectDataName))
            return;

        SetCurrentComponentTab(hotspotComponentTab);
    }

    /// <summary>
    /// The previous tab is deselected before the new one is selected, so only one tab is active at
    /// a time.
    /// </summary>
    void SetCurrentComponentTab(ComponentTab tab)
    {
        if (currentComponentTab != null)
            currentComponentTab.OnDeselect();

        currentComponentTab = tab;
        currentComponentTab.OnSelect();
    }

    public void OpenContentStart()
    {
        content_Start.SetActive(true);
        for (int i = 0; i < content_Edit.Count; i++)
        {
            content_Edit[i].SetActive(false);
        }

        SetEditModeHeader("Welcome");

        ProjectHandler.Instance.InitHandler();
        OnWelcomePanel.Raise();
    }

    public void OpenContentEdit()
    {
        content_Start.SetActive(false);
        for (int i = 0; i < content_Edit.Count; i++)
        {
            content_Edit[i].SetActive(true);
        }

        SetHeaderTitleWithProjectName();

        // The scene tab is the default tab on entering edit mode. This call does nothing if no
        // project name is set.
        OpenSceneComponent();

        ProjectHandler.Instance.InitHandler();
        OnEditPanel.Raise();
    }

    public void SetHeaderTitleWithProjectName()
    {
        SetEditModeHeader(SessionHandler.Instance.ProjectDataName);
    }

    void SetEditModeHeader(string title)
    {
        text_EditModeHeader.text = title;
    }
}
