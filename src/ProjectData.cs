/*
 * Holds one project's descriptive fields as an asset that SessionHandler overwrites from JSON and
 * serializes to JSON. SetNew blanks every field except the title, including the id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "project_data", menuName = "Project data")]
public class ProjectData : ScriptableObject
{
    public string projectId;
    public string projectTitle;
    public string category;
    public string privacy;
    public string description;
    public string thumbnail;

    public void SetNew(string _title)
    {
        projectId = "";
        projectTitle = _title;
        category = "";
        privacy = "";
        description = "";
        thumbnail = "";
    }
}
