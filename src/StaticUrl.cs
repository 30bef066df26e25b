/*
 * Holds the file and folder paths shared across the program: fixed file names, per-project paths
 * set by InitProjectPath, and helpers that resolve names under persistent data or the server URL.
 * The project path fields stay null until InitProjectPath runs. serverUrl stays null until
 * ServerUrlHandler.SetServerUrl completes.
 */
using System.IO;
using UnityEngine;

public static class StaticUrl
{
    public static string projectPath;
    public static string vrDataPath;
    public static string projectDataPath;
    public static string imageFolderPath;
    public static string imageSlideFolderPath;
    public static string audioFolderPath;

    public static string vrData = "vrdata.json";
    public static string quizData = "vrquizdata.json";
    public static string settingData = "settingdata.json";
    public static string projectData = "projectdata.json";
    public static string projectsDownloadedData = "projects_downloaded.json";

    public static string imageFolder = "images";
    /// <summary>
    /// This has the same name as imageFolder but is combined beneath it, so slides go to
    /// images/images inside the project.
    /// </summary>
    public static string imageSlideFolder = "images";
    public static string audioFolder = "audios";

    public static string localUrl = Application.persistentDataPath;
    public static string serverUrl;

    /// <summary>
    /// Example: for a project folder P this gives P/vrdata.json, P/projectdata.json, P/images,
    /// P/images/images and P/audios.
    /// </summary>
    public static void InitProjectPath(string path)
    {
        projectPath = path;
        vrDataPath = Path.Combine(projectPath, vrData);
        projectDataPath = Path.Combine(projectPath, projectData);
        imageFolderPath = Path.Combine(projectPath, imageFolder);
        imageSlideFolderPath = Path.Combine(imageFolderPath, imageSlideFolder);
        audioFolderPath = Path.Combine(projectPath, audioFolder);

        // CreateDirectory also creates missing parent folders and does nothing for folders that
        // already exist, so calling this again for the same project changes nothing.
        Directory.CreateDirectory(imageFolderPath);
        Directory.CreateDirectory(imageSlideFolderPath);
        Directory.CreateDirectory(audioFolderPath);
    }

    public static string GetSettingDataPath()
    {
        return Path.Combine(localUrl, settingData);
    }

    /// <summary>
    /// This creates the Documents subfolder on first use. CreateLocalDir keeps the path unchanged
    /// because Path.Combine returns its second argument as-is when that argument is rooted.
    /// </summary>
    public static string GetDefaultProjectDirectoryPath()
    {
        string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Selrarix VR Creator");
        CreateLocalDir(path);
        return path;
    }
    #region my region

    /// <summary>
    /// A relative name resolves under persistentDataPath, and a rooted name is returned as given.
    /// </summary>
    public static string LocalDirData(string dirName)
    {
        return Path.Combine(localUrl, dirName);
    }
    public static string ServerDirData(string dirName)
    {
        // serverUrl must already be set; Path.Combine throws ArgumentNullException when it is
        // null.
        return Path.Combine(serverUrl, dirName);
    }

    public static string LocalFileName(string dirName, string fileName)
    {
        return Path.Combine(LocalDirData(dirName), fileName);
    }

    public static string ServerFileName(string dirName, string fileName)
    {
        return Path.Combine(ServerDirData(dirName), fileName);
    }

    public static bool LocalFileExist(string dirName, string fileName)
    {
        return File.Exists(Path.Combine(LocalDirData(dirName), fileName));
    }

    /// <summary>
    /// The same rooted-or-relative rule as LocalDirData decides where the folder is created.
    /// </summary>
    public static void CreateLocalDir(string dirName)
    {
        if (!Directory.Exists(LocalDirData(dirName)))
        {
            Directory.CreateDirectory(LocalDirData(dirName));
        }
    }
    #endregion
}
