/*
 * Shows a link built from the session's project id and toggles the related UI objects: all are
 * shown when the text is not empty and hidden when it is empty. The link can also be copied to the
 * clipboard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TourUrl : MonoBehaviour
{
    [SerializeField] Text urlText;
    [SerializeField] List<GameObject> tourComponentList;

    string url;

    public void UpdateText()
    {
        url = SessionHandler.Instance.ProjectId;

        // With no project id the text stays empty, which hides the tour components.
        if (!string.IsNullOrEmpty(url))
            url = "https://tour.example/?id=" + url;

        urlText.text = url;

        SetTourUrlVisible();
    }

    public void SetTourUrlVisible()
    {
        if (urlText.text.Length == 0)
        {
            for (int i = 0; i < tourComponentList.Count; i++)
            {
                tourComponentList[i].SetActive(false);
            }
            return;
        }

        for (int i = 0; i < tourComponentList.Count; i++)
        {
            tourComponentList[i].SetActive(true);
        }
    }

    public void CopyUrl()
    {
        ToastMessageHandler.Instance.ActiveToastMessageWithTime("Url copied to clipboard", 2);
        // Copies the url field set by the last UpdateText, not the displayed text.
        GUIUtility.systemCopyBuffer = url;
    }

    public void ResetText()
    {
        urlText.text = "";
        SetTourUrlVisible();
    }
}
