/*
 * A recent-project row that shows a stored name and path and, when Open is called, passes the path
 * to ProjectHandler's open-existing flow, which validates the folder.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectRecentObj : MonoBehaviour
{
    [SerializeField] Text text_Name;
    [SerializeField] Text text_Path;

    RecentProject recentProject;

    public void InitObj(RecentProject _recentProject)
    {
        recentProject = _recentProject;
        text_Name.text = recentProject.projectName;
        text_Path.text = recentProject.projectPath;
    }

    public void Open()
    {
        ProjectHandler.Instance.OpenExistingProjectDone(recentProject.projectPath);
    }
}
