/*
 * Drives the publish dialog. Opening it loads the session's project name, description, category,
 * privacy and thumbnail into the form, and each field's edit handler writes its change back into
 * SessionHandler. Closing hides the dialog, re-enables the edit content image, saves the project
 * data and clears the back event that opening registered. A thumbnail is picked through
 * FileManager, checked for size, copied into the project folder under a fixed "thumbnail" name
 * with the source extension, and previewed by a coroutine that decodes the file into a texture.
 * Publish will not start until a description and a thumbnail exist; it then shows the progress
 * panel and passes PublishAPI the callback that hides it.
 */
using Crosstales.FB.Demo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PublishPopupHandler : MonoBehaviour
{
    [SerializeField] GameObject publishPopup;
    [SerializeField] GameObject publishProgress;

    [SerializeField] PublishAPI publishAPI;

    [SerializeField] Image contentEdit;

    [SerializeField] InputField inputTextProjectName;
    [SerializeField] InputField inputTextDescription;
    [SerializeField] InputField inputTextThumbnail;

    [SerializeField] Toggle togglePrivate;
    [SerializeField] Toggle togglePublic;

    [SerializeField] Dropdown categoryDropdown;
    /// <summary>
    /// These are the dropdown's option texts. A stored category string is mapped to a dropdown
    /// index by its position in this list, so the list order must match the option order.
    /// </summary>
    [SerializeField] List<string> categoryList = new List<string>();

    [SerializeField] RawImage thumbnailRawImage;
    [SerializeField] AspectRatioFitter thumbnailRatio;

    [SerializeField] GameObject buttonInfo;
    [SerializeField] GameEvent OnButtonInfoEnter;
    [SerializeField] GameEvent OnButtonInfoExit;

    void Start()
    {
        // Both panels start hidden. Because ClosePopup is used here, startup also writes project
        // data and clears the back event.
        ClosePublishProgress();
        ClosePopup();
        RefreshCategoryDropdown();
    }

    void RefreshCategoryDropdown()
    {
        categoryDropdown.ClearOptions();
        categoryDropdown.AddOptions(categoryList);
    }

    int GetCategoryIndex(string category)
    {
        // Returns -1 when the category is not in the list, for example when ProjectCategory is
        // empty.
        return categoryList.IndexOf(category);
    }

    public void ClosePopup()
    {
        contentEdit.enabled = true;
        publishPopup.SetActive(false);
        SessionHandler.Instance.WriteProjectData();
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenPopup()
    {
        // An empty project name keeps the popup closed and registers no back action.
        if (string.IsNullOrEmpty(SessionHandler.Instance.ProjectDataName))
        {
            return;
        }
        contentEdit.enabled = false;
        publishPopup.SetActive(true);
        InitProjectData();
        // Registers ClosePopup as the back action; ClosePopup later passes null to clear it.
        BackHandler.Instance.AssignBackEvent(ClosePopup);
    }

    void InitProjectData()
    {
        inputTextProjectName.text = SessionHandler.Instance.ProjectDataName;
        inputTextDescription.text = SessionHandler.Instance.ProjectDescription;
        categoryDropdown.value = GetCategoryIndex(SessionHandler.Instance.ProjectCategory);
        // Writes back whichever option the dropdown now shows, so the session category is
        // re-synced to that option.
        EditCategory();
        UpdateThumbnail();
        // Any privacy value other than "private", including an empty one, is treated as public and
        // written back as "public", so the session matches the toggles.
        bool isPrivate = SessionHandler.Instance.ProjectPrivacy == "private";
        if (!isPrivate) EditProjectPrivacyPublic();
        togglePrivate.isOn = isPrivate;
        togglePublic.isOn = !isPrivate;
    }

    public void ActiveInfo(bool isActive)
    {
        if (isActive)
        {
            // Index 3 selects which help object RotateHelp activates, and the stored transform
            // places that object at this button.
            StaticData.helpIndexCode = 3;
            StaticData.currentButtonTransform = buttonInfo.transform;
            OnButtonInfoEnter.Raise();
        }
        else
        {
            OnButtonInfoExit.Raise();
        }
    }

    void UpdateThumbnail()
    {
        // ProjectThumbnail holds only a file name, relative to the project folder.
        string url = StaticUrl.projectPath + "/" + SessionHandler.Instance.ProjectThumbnail;
        if (System.IO.File.Exists(url))
        {
            GetThumbnailToUpload(url);
        }
        else
        {
            inputTextThumbnail.text = "";
            thumbnailRawImage.gameObject.SetActive(false);
        }
    }

    public void UploadThumbnail()
    {
        FileManager.Instance.OpenFile(FileType.image, CopyThumbnail);
    }

    public void CopyThumbnail(string url)
    {
        // FileInfo.Length is in bytes, so any file over 256000 bytes is rejected before anything
        // is copied.
        if (new System.IO.FileInfo(url).Length > 256000)
        {
            MessageHandler.Instance.ActivePanel("File size is too large");
            return;
        }
        string tempExt = System.IO.Path.GetExtension(url);
        // For example, picking photo.png stores it as thumbnail.png and overwrites an earlier
        // thumbnail that has the same extension.
        string tempName = "thumbnail" + tempExt;
        System.IO.File.Copy(url, StaticUrl.projectPath + "/" + tempName, true);
        // The preview is loaded from the picked source path, while the session records the name of
        // the copy.
        GetThumbnailToUpload(url);
    }

    void GetThumbnailToUpload(string url)
    {
        // Derives the same name as CopyThumbnail. When the thumbnail already exists in the project
        // folder, the stored name is therefore rewritten unchanged.
        string tempExt = System.IO.Path.GetExtension(url);
        string tempName = "thumbnail" + tempExt;
        SessionHandler.Instance.EditProjectThumbnail(tempName);
        inputTextThumbnail.text = SessionHandler.Instance.ProjectThumbnail;
        StartCoroutine(SetThumbnail(url));
    }

    IEnumerator SetThumbnail(string url)
    {
        thumbnailRawImage.gameObject.SetActive(true);
        // LoadImage resizes this 4x4 placeholder to the size of the decoded image.
        Texture2D thumbnail = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        byte[] fileData = System.IO.File.ReadAllBytes(url);
        thumbnail.LoadImage(fileData);
        yield return thumbnail;
        // The previously shown texture is destroyed before it is replaced, so each new pick
        // releases the old one.
        Destroy(thumbnailRawImage.texture);
        thumbnailRawImage.texture = thumbnail;
        // For example, a 1280x720 image gives 1.78, so the fitter keeps the preview's proportions.
        thumbnailRatio.aspectRatio = thumbnail.width / (float)thumbnail.height;
    }

    public void EditProjectPrivacyPrivate()
    {
        SessionHandler.Instance.EditProjectPrivacy("private");
    }

    public void EditProjectPrivacyPublic()
    {
        SessionHandler.Instance.EditProjectPrivacy("public");
    }

    public void EditCategory()
    {
        SessionHandler.Instance.EditProjectCategory(categoryDropdown.options[categoryDropdown.value].text);
    }

    public void EditProjectDataName()
    {
        SessionHandler.Instance.EditProjectDataName(inputTextProjectName.text);
        MainHandler.Instance.SetHeaderTitleWithProjectName();
    }

    public void EditProjectDescription()
    {
        SessionHandler.Instance.EditProjectDescription(inputTextDescription.text);
    }

    public void Publish()
    {
        // Requires both a description and a stored thumbnail name. The project name is not checked
        // here.
        if (string.IsNullOrEmpty(inputTextDescription.text) || string.IsNullOrEmpty(SessionHandler.Instance.ProjectThumbnail))
        {
            MessageHandler.Instance.ActivePanel("Insert description and thumbnail file before upload");
            return;
        }
        // ClosePublishProgress is handed to PublishAPI as its callback, and the progress panel is
        // shown right after the request starts.
        publishAPI.ConfirmPublish(ClosePublishProgress);
        publishProgress.SetActive(true);
    }

    public void ClosePublishProgress()
    {
        publishProgress.SetActive(false);
    }


}
