/*
 * Runs the welcome-screen project flows: opening a project folder, creating a new one, and listing
 * recent projects. A folder counts as a project only if it directly contains both the project data
 * file and the VR data file. Every successful open or create goes through LoadProject, which
 * resets state, reads both data files, moves the project to the front of the recent list, and then
 * runs a coroutine that initialises the audio library and scene list before switching to edit
 * mode.
 */
using Crosstales.FB.Demo;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#region Class Attribute
public class ProjectHandler : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static ProjectHandler Instance
    {
        get; private set;
    }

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
    #endregion

    [SerializeField] GameEvent OnResetProject;
    [SerializeField] AddSceneThumbnail addSceneThumbnail;

    [SerializeField] GameObject newProject;
    [SerializeField] InputField inputNewProjectTitle;
    [SerializeField] InputField inputNewProjectLocation;

    [SerializeField] ObjectPool projectRecentPool;
    [SerializeField] RectTransform projectRecentListRect;
    [SerializeField] RectTransform projectRecentObjRect;

    #region Event Function
    public void InitHandler()
    {
        CloseNewProject();
        InitRecentProject();
    }
    #endregion

    #region Open Function
    public void OpenExistingProject()
    {
        // Define path
        string defaultPath = StaticUrl.GetDefaultProjectDirectoryPath();

        // Open folder
        FileManager.Instance.OpenFolder(OpenExistingProjectDone, defaultPath);
    }

    /// <summary>
    /// This is also the callback for the recent-list entries. An invalid folder only shows a
    /// message, and the current project path is left unchanged.
    /// </summary>
    public void OpenExistingProjectDone(string path)
    {
        if (!ProjectValid(path))
        {
            MessageHandler.Instance.ActivePanel("Project is invalid", null);
            return;
        }

        StaticUrl.InitProjectPath(path);
        LoadProject();
    }
    #endregion

    #region New Project Function
    public void CloseNewProject()
    {
        newProject.SetActive(false);
        ToastMessageHandler.Instance.DeactiveToastMessage();
        // Closing the dialog clears the back action that OpenNewProject registered.
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenNewProject()
    {
        // Open panel
        newProject.SetActive(true);

        // Set Default
        inputNewProjectTitle.text = "";
        inputNewProjectLocation.text = StaticUrl.GetDefaultProjectDirectoryPath(); 

        BackHandler.Instance.AssignBackEvent(new System.Action(CloseNewProject));
    }

    public void ChangeProjectLocation()
    {
        // Directory
        FileManager.Instance.OpenFolder(ChangeProjectLocationDone, inputNewProjectLocation.text);
    }

    public void ChangeProjectLocationDone(string path)
    {
        inputNewProjectLocation.text = path;
    }

    public void OnValueChangeProjectTitle()
    {
        // This runs on each edit and checks only the last character. CreateProject checks the
        // whole title again.
        CheckDigitLetterSpaceCharacter(inputNewProjectTitle);
    }

    /// <summary>
    /// The checks run in order: blank title, then special characters, then an existing folder. The
    /// project path is set only after all of them pass, and the project folder and its image and
    /// audio subfolders are created before the new project data is written.
    /// </summary>
    public void CreateProject()
    {
        // Check empty title
        if (string.IsNullOrEmpty(inputNewProjectTitle.text) || string.IsNullOrWhiteSpace(inputNewProjectTitle.text))
        {
            ToastMessageHandler.Instance.ActiveToastMessage("Project title cannot be empty", false);
            return;
        }

        // colon fix
        if (inputNewProjectLocation.text.Length == 1)        
            inputNewProjectLocation.text += ":";

        // Define path
        string path = inputNewProjectLocation.text + "/" + inputNewProjectTitle.text;
        
        // Check special character
        if(inputNewProjectTitle.text.Any(ch => !(char.IsLetterOrDigit(ch) || char.IsWhiteSpace(ch))))
        {
            ToastMessageHandler.Instance.ActiveToastMessage("Project name cannot contain special character", false);
            return;
        }

        // Check if directory already exit
        if (Directory.Exists(path))
        {
            ToastMessageHandler.Instance.ActiveToastMessage("Project already exist", false);
            return;
        }

        StaticUrl.InitProjectPath(path);
        Directory.CreateDirectory(StaticUrl.projectPath);
        Directory.CreateDirectory(StaticUrl.imageFolderPath);
        Directory.CreateDirectory(StaticUrl.audioFolderPath);

        SessionHandler.Instance.CreateNewProjectData(inputNewProjectTitle.text);

        LoadProject();
        CloseNewProject();
    }
    #endregion

    #region Recent Project
    /// <summary>
    /// The number of rows that fit is the list height divided by the row height, rounded down; for
    /// example 400 / 90 gives 4. Entries whose folder is missing or invalid are removed from the
    /// shared session list, and the settings are written so the pruning persists.
    /// </summary>
    public void InitRecentProject()
    {
        ResetAllProjectRecentObj();

        // Spawn recent project
        int max = Mathf.FloorToInt(projectRecentListRect.rect.height / projectRecentObjRect.rect.height);
        List<RecentProject> projectList = SessionHandler.Instance.RecentProjectList;

        // remove non existing
        List<RecentProject> removeList = new List<RecentProject>();
        for (int i = 0; i < projectList.Count; i++)
        {
            if (!Directory.Exists(projectList[i].projectPath))
            {
                removeList.Add(projectList[i]);
            }
            else
            {
                // Validation runs only for existing folders, because Directory.GetFiles throws on
                // a missing one.
                if (!ProjectValid(projectList[i].projectPath))
                    removeList.Add(projectList[i]);
            }
        }
        for (int i = 0; i < removeList.Count; i++)
        {
            projectList.Remove(removeList[i]);
        }

        // compare to max allowed to render
        if (projectList.Count < max)
            max = projectList.Count;

        for (int i = 0; i < max; i++)
        {
            SpawnProjectRecent(projectList[i]);
        }

        SessionHandler.Instance.WriteSettingData();
    }

    void SpawnProjectRecent(RecentProject recentProject)
    {
        Transform spawnedProject = projectRecentPool.GetObjectFromPool().transform;
        spawnedProject.SetParent(projectRecentListRect);
        spawnedProject.localScale = Vector3.one;
        spawnedProject.localPosition = Vector3.zero;
        // Reparenting keeps world values, so scale and position are reset. Appending as the last
        // sibling keeps the row order the same as the list order.
        spawnedProject.SetAsLastSibling();

        spawnedProject.GetComponent<ProjectRecentObj>().InitObj(recentProject);
    }

    void ResetAllProjectRecentObj()
    {
        // Every row currently under the list is returned to the pool before new rows are spawned.
        ProjectRecentObj[] projectRecentObjs = projectRecentListRect.GetComponentsInChildren<ProjectRecentObj>();
        for (int i = 0; i < projectRecentObjs.Length; i++)
        {
            projectRecentPool.AddObjectToPool(projectRecentObjs[i].gameObject);
        }
    }
    #endregion

    #region Input Validation
    void CheckDigitLetterSpaceCharacter(InputField inputField)
    {
        if (inputField.text.Length > 0)
        {
            char lastChar = inputField.text[inputField.text.Length - 1];
            if (char.IsDigit(lastChar) || char.IsLetter(lastChar) || char.IsWhiteSpace(lastChar))
                return;
            else
                CullLastChar(inputField);
        }
    }

    void CullLastChar(InputField inputField)
    {
        inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);
    }
    #endregion

    #region Function
    /// <summary>
    /// Every entry with the same path is removed before the project is inserted at the front. For
    /// example, a project at index 3 moves to index 0. After the insert, one entry is dropped from
    /// the end when the list holds more than 10.
    /// </summary>
    void UpdateRecentProjectList(RecentProject newRecent)
    {
        List<RecentProject> recentProjectList = SessionHandler.Instance.RecentProjectList;

        // remove duplicate if any (ignore non existing)
        while (recentProjectList.Exists(result => result.projectPath == newRecent.projectPath))
        {
            int index = recentProjectList.FindIndex(result => result.projectPath == newRecent.projectPath);
            recentProjectList.RemoveAt(index);
        }

        // add to first
        recentProjectList.Insert(0, newRecent);

        // if count more than 10, delete last
        if (recentProjectList.Count > 10)
            recentProjectList.RemoveAt(recentProjectList.Count - 1);

        // write setting data
        SessionHandler.Instance.WriteSettingData();
    }

    /// <summary>
    /// Only file names directly inside the folder are compared with the expected data file names;
    /// subfolders are not searched.
    /// </summary>
    bool ProjectValid(string path)
    {
        string[] fileNames = Directory.GetFiles(path).Select(Path.GetFileName).ToArray();

        bool isValidVr = false;
        bool isValidProject = false;
        for (int i = 0; i < fileNames.Length; i++)
        {
            if (fileNames[i] == StaticUrl.projectData)
                isValidProject = true;
            else if (fileNames[i] == StaticUrl.vrData)
                isValidVr = true;
        }
        return isValidProject && isValidVr;
    }

    void LoadProject()
    {
        // The reset event is raised before the new data is read, so listeners clear the old
        // project first.
        OnResetProject.Raise();
        SessionHandler.Instance.ReadProjectData();
        SessionHandler.Instance.ReadVrData();

        // write setting data
        RecentProject recentProject = new RecentProject(SessionHandler.Instance.ProjectDataName, StaticUrl.projectPath);
        UpdateRecentProjectList(recentProject);

        StartCoroutine(LoadProjectCo());
    }

    IEnumerator LoadProjectCo()
    {
        ProcessNotifHandler.Instance.ActivePanel("Initializing project...");

        // Each yield waits for that handler to finish, so the audio library is ready before the
        // scene list initialises, and both are ready before the sphere editor and the edit panel
        // open.
        yield return StartCoroutine(AudioLibraryHandler.Instance.InitHandler());
        yield return StartCoroutine(SceneListHandler.Instance.InitHandler());
        SphereEditModeHandler.Instance.InitHandler();

        MainHandler.Instance.OpenContentEdit();

        ProcessNotifHandler.Instance.Done();
    }
    #endregion
}
#endregion
