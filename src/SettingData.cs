/*
 * Defines the login and recent-project settings that SessionHandler stores as one JSON file, with
 * user data and recent entries as nested serializable classes.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "setting_data", menuName = "Setting data")]
public class SettingData : ScriptableObject
{
    public bool rememberMe;
    public string userLastLogin;
    public UserData currentUserData;
    public List<RecentProject> recentProjectList = new List<RecentProject>();
}

[System.Serializable]
public class RecentProject
{
    public string projectName;
    public string projectPath;

    public RecentProject(string _name, string _path)
    {
        projectName = _name;
        projectPath = _path;
        // Paths are kept with backslashes: "C:/tours/a" is stored as "C:\tours\a".
        projectPath = projectPath.Replace("/", "\\");
    }
}

[System.Serializable]
public class UserData
{
    public string user;
    public string name;
    public string token;
}
