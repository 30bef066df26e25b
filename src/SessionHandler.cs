/*
 * Keeps the single live session: it owns the setting, project and VR data assets and moves them to
 * and from JSON files whose paths come from StaticUrl. Reads overwrite the existing assets in
 * place, so anything holding them sees the new values, and the many properties simply forward to
 * fields of those assets. Project reads and writes raise GameEvents afterwards, while the VR read
 * hands over to VrDataHandler. SetImageSlideData copies slide images into the slide folder,
 * rewrites their URLs and removes files that no slide still references.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Events;

public class SessionHandler : MonoBehaviour
{
    [SerializeField]
    private GameEvent OnReadProjectData;
    [SerializeField]
    private GameEvent OnWriteProjectData;
    [SerializeField]
    private SettingData currentSettingData;
    [SerializeField]
    private ProjectData currentProjectData;
    [SerializeField]
    private VrData currentVrData;
    public ProjectData ProjectData { get => currentProjectData; set => currentProjectData = value; }
    public VrData VrData { get => currentVrData; set => currentVrData = value; }

    /// <summary>
    /// These forward straight to the setting asset, so changes reach the file only when
    /// WriteSettingData runs.
    /// </summary>
    public bool RememberMe { get => currentSettingData.rememberMe; set => currentSettingData.rememberMe = value; }
    public string UserLastLogin { get => currentSettingData.userLastLogin; set => currentSettingData.userLastLogin = value; }
    public UserData CurrentUserData { get => currentSettingData.currentUserData; set => currentSettingData.currentUserData = value; }
    public List<RecentProject> RecentProjectList { get => currentSettingData.recentProjectList; set => currentSettingData.recentProjectList = value; }

    public string ProjectDataName { get => currentProjectData.projectTitle; set => currentProjectData.projectTitle = value; }
    public string ProjectDescription { get => currentProjectData.description; set => currentProjectData.description = value; }
    public string ProjectCategory { get => currentProjectData.category; set => currentProjectData.category = value; }
    public string ProjectThumbnail { get => currentProjectData.thumbnail; set => currentProjectData.thumbnail = value; }
    public string ProjectPrivacy { get => currentProjectData.privacy; set => currentProjectData.privacy = value; }
    public string ProjectId { get => currentProjectData.projectId; set => currentProjectData.projectId = value; }

    public List<VrData.RoomComponent> VrDataRoomList { get => currentVrData.roomList; set => currentVrData.roomList = value; }

    public static SessionHandler Instance { get; private set; }

    /// <summary>
    /// Filled by SetImageSlideData with every slide URL after rewriting; it decides which files in
    /// the folder survive.
    /// </summary>
    private List<string> imageSlideUrlList = new List<string>();

    /// <summary>
    /// The first instance becomes Instance; a later one destroys only this component, leaving its
    /// GameObject in place.
    /// </summary>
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

    public void ClearAllData()
    {
        currentProjectData.SetNew("");
        currentVrData.SetNew("");
    }

    /// <summary>
    /// The settings file is deleted rather than rewritten, so the next ReadSettingData starts from
    /// defaults.
    /// </summary>
    public void ClearSettingData()
    {
        string path = StaticUrl.GetSettingDataPath();
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        ClearAllData();
        SceneLoader.Instance.LoadScene("Start");
    }

    public void ReadSettingData()
    {
        string path = StaticUrl.GetSettingDataPath();
        // With no file yet, a default is written first so the read below always finds one.
        if (!File.Exists(path))
        {
            currentSettingData = new SettingData();
            WriteSettingData();
        }

        // FromJsonOverwrite keeps the same asset and leaves fields absent from the JSON at their
        // current values.
        using (StreamReader reader = new StreamReader(path))
        {
            JsonUtility.FromJsonOverwrite(reader.ReadToEnd(), currentSettingData);
        }
    }

    public void WriteSettingData()
    {
        string path = StaticUrl.GetSettingDataPath();

        string json = JsonUtility.ToJson(currentSettingData, true);
        byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
        File.WriteAllBytes(path, jsonBytes);
    }

    public void ReadProjectData()
    {
        using (StreamReader reader = new StreamReader(StaticUrl.projectDataPath))
        {
            JsonUtility.FromJsonOverwrite(reader.ReadToEnd(), currentProjectData);
        }

        // Raised only after the overwrite, so listeners read the loaded values.
        OnReadProjectData.Raise();
    }

    public void WriteProjectData()
    {
        // Without a project path, nothing is written and no write event fires.
        if (string.IsNullOrEmpty(StaticUrl.projectDataPath))
        {
            return;
        }

        string path = StaticUrl.projectDataPath;

        string json = JsonUtility.ToJson(currentProjectData, true);
        byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
        File.WriteAllBytes(path, jsonBytes);
        OnWriteProjectData.Raise();
    }

    public void ReadVrData()
    {
        using (StreamReader reader = new StreamReader(StaticUrl.vrDataPath))
        {
            JsonUtility.FromJsonOverwrite(reader.ReadToEnd(), currentVrData);
        }

        VrDataHandler.Instance.SetScenarioNameList();
    }

    public void WriteVrData()
    {
        string path = StaticUrl.vrDataPath;

        string json = JsonUtility.ToJson(currentVrData, true);
        byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
        File.WriteAllBytes(path, jsonBytes);
    }

    public void SetImageSlideData()
    {
        // Cleared first so URLs from an earlier run cannot protect files; the list must be
        // complete before the deletion loop below.
        imageSlideUrlList.Clear();
        for (int i = 0; i < currentVrData.roomList.Count; i++)
        {
            GetImageSlideRoom(currentVrData.roomList[i]);
        }

        string[] imageSlideFileFromFolder = Directory.GetFiles(StaticUrl.imageSlideFolderPath);
        foreach (string url in imageSlideFileFromFolder)
        {
            string filename = Path.GetFileName(url);
            string fileroute = Path.Combine(StaticUrl.imageSlideFolderPath, filename);
            string imageSlideRoute = "/" + StaticUrl.imageSlideFolder + "/" + filename;
            // Matching is exact and case-sensitive, so a file whose route differs from every
            // rewritten URL is deleted.
            if (!imageSlideUrlList.Contains(imageSlideRoute))
            {
                File.Delete(fileroute);
            }
        }
    }

    private void GetImageSlideRoom(VrData.RoomComponent room)
    {
        for (int i = 0; i < room.imageSlidePopup.Count; i++)
        {
            GetImageSlideContent(room.imageSlidePopup[i].content);
        }
    }

    private void GetImageSlideContent(VrData.ImageContent content)
    {
        for (int i = 0; i < content.slides.Count; i++)
        {
            string oldUrl = content.slides[i].imgUrl;
            // Spaces are dropped from the file name: a slide at C:\pics\my photo.png gets the URL
            // "/" + imageSlideFolder + "/myphoto.png" and is copied to myphoto.png in the slide
            // folder.
            string filename = Path.GetFileName(oldUrl).Replace(" ", "");

            string newUrl = "/" + StaticUrl.imageSlideFolder + "/" + filename;
            string newFilePath = Path.Combine(StaticUrl.imageSlideFolderPath, filename);

            content.slides[i].imgUrl = newUrl;
            // A slide URL already in the folder form is not copied; otherwise the old URL is used
            // as the source path and an existing target file is overwritten. The rewritten URL
            // stays in memory until WriteVrData runs.
            if (oldUrl != newUrl)
            {
                File.Copy(oldUrl, newFilePath, true);
            }
            imageSlideUrlList.Add(content.slides[i].imgUrl);
        }
    }

    public void CreateNewProjectData(string projectName)
    {
        // Both assets are reset to the new name before writing, VR data first; WriteProjectData
        // then raises its write event.
        currentVrData.SetNew(projectName);
        currentProjectData.SetNew(projectName);
        WriteVrData();
        WriteProjectData();
    }

    public void ClearProjectData()
    {
        currentProjectData.SetNew("");
    }

    public void EditProjectDataName(string name)
    {
        currentProjectData.projectTitle = name;
    }

    public void EditProjectDescription(string description)
    {
        currentProjectData.description = description;
    }

    public void EditProjectCategory(string category)
    {
        currentProjectData.category = category;
    }

    public void EditProjectThumbnail(string thumbnail)
    {
        currentProjectData.thumbnail = thumbnail;
    }

    public void EditProjectPrivacy(string privacy)
    {
        currentProjectData.privacy = privacy;
    }

    /// <summary>
    /// Only the user entry is cleared; remember-me, last login and recent projects stay, and the
    /// change is saved at once.
    /// </summary>
    public void Logout()
    {
        currentSettingData.currentUserData = null;
        WriteSettingData();
    }
}
