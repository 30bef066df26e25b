/*
 * Uploads the current project in two steps. ConfirmPublish chooses the endpoint and asks for
 * confirmation. If confirmed, PublishCo saves the session data, collects every referenced image
 * and audio file, and posts one multipart form. A project with no id is created with POST, and the
 * returned id is saved. A project that has an id is updated with PUT at its own URL. Progress goes
 * to StaticData.uploadProgress, and the result is shown through MessageHandler before UploadDone
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.IO;
using System.Linq;

public class PublishAPI : MonoBehaviour
{
    [System.Serializable]
    public class UploadDataReturn
    {
        public bool success;
        public string message;
        public DocsClass content;
    }

    [SerializeField] PublishPopupHandler publishPopupHandler;

    UploadDataReturn uploadDataReturn;
    /// <summary>
    /// projectData, vrData, uploadUrl and hasId are set by ConfirmPublish and read by PublishCo, so
    /// ConfirmPublish must run first.
    /// </summary>
    ProjectData projectData;
    VrData vrData;
    string uploadUrl;
    bool hasId;
    /// <summary>
    /// Keeps a 404 from the update path so the final message can say the database was not found. It
    /// is reset to 0 on each run.
    /// </summary>
    long responseCode;
    public void ConfirmPublish(System.Action _UploadDone)
    {
        UploadDone = _UploadDone;
        // Resets the shared progress to 0 before a new upload begins.
        StaticData.uploadProgress = 0;
        projectData = SessionHandler.Instance.ProjectData;
        vrData = SessionHandler.Instance.VrData;

        // With no stored id the project is treated as new, so the create endpoint is used.
        if (string.IsNullOrEmpty(projectData.projectId))
        {
            uploadUrl = StaticUrl.serverUrl + "/api/v1/vrcontents";
            hasId = false;
            // Yes starts Publish and No closes the publish progress popup. Passing true keeps the
            // Yes and No labels on their usual buttons.
            ConfirmationHandler.Instance.ActivePanel("Publish " + SessionHandler.Instance.ProjectData.projectTitle + "?\nAll progress will be saved", Publish, publishPopupHandler.ClosePublishProgress, true);
        }
        else
        {
            uploadUrl = StaticUrl.serverUrl + "/api/v1/vrcontents/" + projectData.projectId;
            hasId = true;
            ConfirmationHandler.Instance.ActivePanel("Update published project?\nAll progress will be saved", Publish, publishPopupHandler.ClosePublishProgress, true);
        }     
    }

    /// <summary>
    /// Assigned from ConfirmPublish's argument, which replaces any earlier callback rather than
    /// adding to it.
    /// </summary>
    event System.Action UploadDone;
    private void Publish()
    {
        StartCoroutine(PublishCo());
    }

    IEnumerator PublishCo()
    {
        // Returns before anything is read or sent when there is no token. In that case UploadDone
        // does not run.
        if (string.IsNullOrEmpty(SessionHandler.Instance.CurrentUserData.token))
        {
            MessageHandler.Instance.ActivePanel("Token empty");
            yield break;
        }

        bool success = false;
        string fileError = null;
        responseCode = 0;
        SessionHandler.Instance.WriteProjectData();
        SessionHandler.Instance.SetImageSlideData();
        SessionHandler.Instance.WriteVrData();

        List<string> imagesPath = new List<string>();
        // Images are gathered in this order: the map texture if it is set, then for each room its
        // texture (given a leading "/") followed by every slide image of its image-slide popups.
        // Duplicates are kept, so an image used twice is fetched and attached twice.
        if (!string.IsNullOrEmpty(vrData.mapTexture)) imagesPath.Add(vrData.mapTexture);
        for (int i = 0; i < vrData.roomList.Count; i++)
        {
            var roomTexturePath = "/" + vrData.roomList[i].roomTexture;
            imagesPath.Add(roomTexturePath);

            var popup = vrData.roomList[i].imageSlidePopup;
            for (int j = 0; j < popup.Count; j++)
            {
                var slide = popup[j].content.slides;
                for (int k = 0; k < slide.Count; k++)
                {
                    imagesPath.Add(slide[k].imgUrl);
                }
            }
        }

        List<string> audiosPath = new List<string>();
        // Audio paths are de-duplicated. The background music comes first, then each room's audio
        // urls and info-entry audio, skipping empty strings and any path already listed. For
        // example, a clip used as bgm and in two rooms is attached once.
        if (!string.IsNullOrEmpty(vrData.bgm))
        {
            if (!audiosPath.Any(item => item == vrData.bgm))
                audiosPath.Add(vrData.bgm);
        }
        for (int i = 0; i < vrData.roomList.Count; i++)
        {
            List<VrData.RoomAudio> roomAudioList = vrData.roomList[i].roomAudio;
            for (int j = 0; j < roomAudioList.Count; j++)
            {
                if (!string.IsNullOrEmpty(roomAudioList[j].url))
                {
                    if (!audiosPath.Any(item => item == roomAudioList[j].url))
                        audiosPath.Add(roomAudioList[j].url);
                }
            }

            for (int j = 0; j < vrData.roomList[i].roomInfo.Count; j++)
            {
                if (!string.IsNullOrEmpty(vrData.roomList[i].roomInfo[j].audio))
                {
                    if (!audiosPath.Any(item => item == vrData.roomList[i].roomInfo[j].audio))
                        audiosPath.Add(vrData.roomList[i].roomInfo[j].audio);
                }
            }

        }

        // Create a Web Form
        var form = new WWWForm();
        form.AddField("title", projectData.projectTitle);
        form.AddField("category[0]", projectData.category);
        form.AddField("description", projectData.description);
        form.AddField("passcode", "TEST");

        //Images file get and send
        UnityWebRequest[] imageFiles = new UnityWebRequest[imagesPath.Count];
        for (int i = 0; i < imageFiles.Length; i++)
        {
            // Each file is fetched in turn, yielding one frame at a time until its request
            // finishes. Image paths are appended to the folder path exactly as stored.
            imageFiles[i] = UnityWebRequest.Get(StaticUrl.imageFolderPath + imagesPath[i]);
            AsyncOperation request = imageFiles[i].SendWebRequest();
            while (!request.isDone)
                yield return null;
            // A failed fetch only records the latest error, and the loop goes on attaching
            // whatever data arrived. If two files fail, only the second is named in fileError, and
            // any recorded error stops the upload later.
            if (imageFiles[i].isNetworkError || imageFiles[i].isHttpError) fileError = imagesPath[i] + ": " + imageFiles[i].error;
            // Every image uses the field name "images", with its stored path as the file name.
            form.AddBinaryData("images", imageFiles[i].downloadHandler.data, imagesPath[i]);
            imageFiles[i].Dispose();
            print(imagesPath[i]);
        }



        #region Create vr data object-array and add to formdata
        //create vr data file
        var vrDataFile = System.IO.File.ReadAllBytes(StaticUrl.vrDataPath);
        // The VR data file is read from disk synchronously and sent as one binary field.
        form.AddBinaryData("vr_data", vrDataFile);
        #endregion

        //audios file get and send
        UnityWebRequest[] audioFiles = new UnityWebRequest[audiosPath.Count];
        for (int i = 0; i < audioFiles.Length; i++)
        {
            audioFiles[i] = UnityWebRequest.Get(StaticUrl.audioFolderPath + "/" + audiosPath[i]);
            AsyncOperation request = audioFiles[i].SendWebRequest();
            while (!request.isDone)
                yield return null;
            if (audioFiles[i].isNetworkError || audioFiles[i].isHttpError) fileError = audiosPath[i] + ": " + audioFiles[i].error;
            form.AddBinaryData("audios", audioFiles[i].downloadHandler.data, audiosPath[i]);
            audioFiles[i].Dispose();
        }

        #region Create thumbnail object and add to formdata
        //Thumbnail get and send
        var thumbnailJpg = System.IO.File.ReadAllBytes(StaticUrl.projectPath + "/" + projectData.thumbnail);
        // If the thumbnail file is missing, ReadAllBytes throws, which ends the coroutine before
        // any message or UploadDone.
        form.AddBinaryData("thumbnail", thumbnailJpg);
        #endregion


        // Add other inputs to form

        form.AddField("priority", "");
        form.AddField("access_level", projectData.privacy);
        // Upload request.
        if (fileError != null)
        {
            // After a file error nothing is sent and success stays false, so the user sees "Upload
            // failed".
            Debug.Log(fileError);
        }
        else if (hasId)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Post(uploadUrl, form))
            {
                webRequest.SetRequestHeader("Authorization", "Bearer " + SessionHandler.Instance.CurrentUserData.token);
                // Post builds the multipart body. Switching the method to PUT afterward sends that
                // same body as an update.
                webRequest.method = "PUT";
                var op = webRequest.SendWebRequest();
                while (!op.isDone)
                {
                    yield return null;
                    // Progress is doubled and capped at 0.99: 0.3 is shown as 0.6, and 0.6 is
                    // shown as 0.99, so this loop never reports 1.
                    StaticData.uploadProgress = Mathf.Clamp(op.progress * 2, 0, 0.99f);
                }

                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    // Only a 404 is remembered. Any other failure leads to the generic message.
                    if (webRequest.responseCode == 404)
                    {
                        responseCode = webRequest.responseCode;
                    }
                    Debug.Log(uploadUrl);
                    Debug.Log(webRequest.downloadHandler.text);
                    Debug.Log(webRequest.error);
                }
                else
                {
                    success = true;
                }
            }
        }
        else
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Post(uploadUrl, form))
            {
                webRequest.SetRequestHeader("Authorization", "Bearer " + SessionHandler.Instance.CurrentUserData.token);
                var op = webRequest.SendWebRequest();
                while (!op.isDone)
                {
                    yield return null;
                    var progress = Mathf.Clamp(op.progress * 2, 0, 0.99f);print("progress, " + progress);
                    StaticData.uploadProgress = progress;
                }

                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.Log(webRequest.error);
                }
                else
                {
                    success = true;
                    // The new record's _id becomes the project id and is written back, so the next
                    // ConfirmPublish takes the update path.
                    uploadDataReturn = JsonUtility.FromJson<UploadDataReturn>(webRequest.downloadHandler.text);
                    projectData.projectId = uploadDataReturn.content._id;
                    SessionHandler.Instance.WriteProjectData();
                    print(webRequest.downloadHandler.text);
                }
            }
        }
        if (success)
        {
            // Back runs when the user dismisses the success message.
            MessageHandler.Instance.ActivePanel("Upload success", BackHandler.Instance.Back);
        }
        else if (responseCode == 404)
        {
            MessageHandler.Instance.ActivePanel("Upload failed.\nDatabase not found");
        }
        else
        {
            MessageHandler.Instance.ActivePanel("Upload failed");
        }
        // Runs after success and after failure alike.
        UploadDone?.Invoke();
    }

  
  
}
