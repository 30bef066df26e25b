/*
 * Edits the attributes of the selected VR scene. When a thumbnail is selected, the room it holds
 * becomes selectedRoom, and that room's image path, name, description, view rotation and audio
 * list are copied into the inputs. Each update handler writes an input straight back into that
 * room object and refreshes whatever depends on it: the thumbnail, the scenario name list or the
 * sphere rotation. Delete, duplicate, set-first and picture changes pass through a confirmation
 * dialog before calling VrDataHandler or SceneListHandler. In preview, the room's audio entries
 * play through AudioSource components added to this object and reused across previews. The
 * room-editing handlers need OnSelectThumbnail to have run first so that selectedRoom is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Crosstales.FB.Demo;

public class SceneComponentHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance removes its own component.
    /// </summary>
    public static SceneComponentHandler Instance { get; private set; }

    [Header("Input")]
    [SerializeField] InputField inputImageUrl;
    [SerializeField] InputField inputName;
    [SerializeField] InputField inputDescription;
    [SerializeField] InputField inputViewPointY;

    [Header("Audio Component")]
    [SerializeField] ObjectPool audioComponentPool;
    [SerializeField] Transform audioComponentContent;

    [Header("Other")]
    [SerializeField] Transform playerTransform;
    /// <summary>
    /// True while the preview is open. OnSelectThumbnail skips resetting the player rotation while
    /// it is set.
    /// </summary>
    public bool isPreview;

    [SerializeField] GameObject content;
    [SerializeField] GameObject noScenario;

    [SerializeField] RectTransform bodyContent;
    [SerializeField] RectTransform inputAudioContent;

    [SerializeField] Transform buttonInfo;
    [SerializeField] GameEvent OnButtonInfoEnter;
    [SerializeField] GameEvent OnButtonInfoExit;


    /// <summary>
    /// AudioSources used for preview. They are reused between previews, and more are added when a
    /// room has more audio entries than there are sources.
    /// </summary>
    List<AudioSource> audioSourceList = new List<AudioSource>();

    VrData.RoomComponent selectedRoom;
    SceneThumbnail currentSceneThumbnail;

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

    public void ResetAllData()
    {
        audioSourceList.Clear();
        currentSceneThumbnail = null;
        selectedRoom = null;
    }

    public void OnPreview()
    {
        isPreview = true;
        PlayAudioPreview();
    }

    public void OnMain()
    {
        isPreview = false;
        StopAudioPreview();
    }

    public void OnSelectThumbnail()
    {
        // The selected thumbnail arrives through StaticData, which
        // SceneListHandler.SelectThumbnail sets before it raises the select event.
        currentSceneThumbnail = StaticData.currentSceneThumbnail;
        selectedRoom = currentSceneThumbnail.GetVrRoom();
        if (!isPreview)
        {
            // The player rotation is reset to identity only outside preview; in preview, the
            // current look direction is kept.
            playerTransform.rotation = Quaternion.identity;
        }
        SetInput();
    }

    public void ClearSceneComponent()
    {
        content.SetActive(false);
        noScenario.SetActive(false);
    }

    public void InitSceneComponent()
    {
        var list = SessionHandler.Instance.VrDataRoomList;
        // An empty room list shows the no-scenario panel instead of the editor content.
        bool roomListIsNotEmpty = list.Count > 0;
        content.SetActive(roomListIsNotEmpty);
        noScenario.SetActive(!roomListIsNotEmpty);
        if (list.Count > 0)
        {
            // Selecting the first room's thumbnail makes it the current thumbnail and raises the
            // select event.
            SceneListHandler.Instance.GetThumbnailByVrRoom(list[0]).SelectScenario();
        }
    }

    public void RefreshScenePanel()
    {
        // Applies the same visibility rule as InitSceneComponent but selects no room. It runs
        // after a new thumbnail is spawned.
        bool roomListIsNotEmpty = SessionHandler.Instance.VrDataRoomList.Count > 0;
        content.SetActive(roomListIsNotEmpty);
        noScenario.SetActive(!roomListIsNotEmpty);
    }

    void SetInput()
    {
        var tempImageUrl = Path.Combine(StaticUrl.imageFolderPath, selectedRoom.roomTexture);
        // A long path keeps only its last 25 characters after "...", so a 40-character path is
        // shown as 28 characters.
        if (tempImageUrl.Length > 30)
        {
            tempImageUrl = "..." + tempImageUrl.Substring(tempImageUrl.Length - 25);
        }
        inputImageUrl.text = tempImageUrl;

        inputName.text = selectedRoom.roomName;
        inputDescription.text = selectedRoom.roomDescription;
        inputViewPointY.text = selectedRoom.roomRotation.y.ToString();

        SetAudioComponent();
    }


    public void OnUpdateReplaceImage()
    {
        var tempImageUrl = Path.Combine(StaticUrl.imageFolderPath, selectedRoom.roomTexture);
        if (tempImageUrl.Length > 30)
        {
            tempImageUrl = "..." + tempImageUrl.Substring(tempImageUrl.Length - 25);
        }
        inputImageUrl.text = tempImageUrl;
        // Reads roomTexture as it stands now, so this must run after the room's texture has been
        // replaced.
        currentSceneThumbnail.RefrestThumbnail();
    }

    public void OnUpdateSceneName()
    {
        // The name is made unique among the other rooms first; for example, "Hall" becomes "Hall
        // (2)" when another room already uses "Hall".
        selectedRoom.roomName = SetAvailableSceneName(inputName.text);
        currentSceneThumbnail.RefrestTextFooter();
        VrDataHandler.Instance.SetScenarioNameList();
    }

    public void OnValueChangedSceneName()
    {
    }

    public void OnUpdateSceneDescription()
    {
        selectedRoom.roomDescription = inputDescription.text;
    }

    public void OnValueChangedSceneDescription()
    {
    }

    public void OnUpdateViewPointY()
    {
        // Non-numeric input parses as 0. The value is then shifted by one turn, so 270 becomes -90
        // and -200 becomes 160, while both 180 and -180 end up as 180.
        float.TryParse(inputViewPointY.text, out float tempPointY);
        tempPointY = tempPointY >= 180 ? tempPointY - 360 : tempPointY;
        tempPointY = tempPointY <= -180 ? tempPointY + 360 : tempPointY;
        selectedRoom.roomRotation.y = tempPointY;
        SphereEditModeHandler.Instance.SetRoomRotation();
    }

    public void SetFromCurrentView()
    {
        // Subtracts the player's current yaw from the stored rotation, so a stored 30 with a
        // player yaw of 90 gives -60. The same one-turn wrap as in OnUpdateViewPointY follows.
        var tempPointY = selectedRoom.roomRotation.y - playerTransform.eulerAngles.y;
        tempPointY = tempPointY >= 180 ? tempPointY - 360 : tempPointY;
        tempPointY = tempPointY <= -180 ? tempPointY + 360 : tempPointY;
        selectedRoom.roomRotation.y = tempPointY;
        inputViewPointY.text = selectedRoom.roomRotation.y.ToString();
        // The player is reset to identity after its yaw has been folded into the room rotation.
        playerTransform.rotation = Quaternion.identity;
        SphereEditModeHandler.Instance.SetRoomRotation();
    }


    public void ConfirmSceneSetFirst()
    {
        int index = VrDataHandler.Instance.GetIndexByVRRoom(selectedRoom);
        // The room at index 0 is already first, so no dialog appears for it.
        if (index != 0)
        {
            ConfirmationHandler.Instance.ActivePanel("Set as first scene?", SceneSetFirst, null, true);
        }
    }

    void SceneSetFirst()
    {
        // The index is looked up again at confirmation time rather than reusing the one found
        // before the dialog.
        VrDataHandler.Instance.SetAsFirstScenario(VrDataHandler.Instance.GetIndexByVRRoom(selectedRoom));
    }


    public void ConfirmSceneDelete()
    {
        ConfirmationHandler.Instance.ActivePanel("Delete scene " + selectedRoom.roomName + "?\nThis project will be auto saved", SceneDelete, null, false);
    }

    void SceneDelete()
    {
        // Deletion uses the room's current position in VrDataHandler's list.
        VrDataHandler.Instance.DeleteRoomComponentByIndex(VrDataHandler.Instance.GetIndexByVRRoom(selectedRoom));
    }

    public void ConfirmSceneDuplicate()
    {
        ConfirmationHandler.Instance.ActivePanel("Duplicate scene " + selectedRoom.roomName + "?\nThis project will be auto saved", SceneDuplicate, null, true);
    }

    void SceneDuplicate()
    {
        SceneListHandler.Instance.SetDuplicateScene(selectedRoom);
    }

    public void ConfirmSceneEditPicture()
    {
        ConfirmationHandler.Instance.ActivePanel("Change the picture of scene " + selectedRoom.roomName + "?", OpenSceneEditPicture, null, true);
    }

    void OpenSceneEditPicture()
    {
        // The file browser opens in the folder that holds the current image. This can be a
        // subfolder when roomTexture contains a relative path.
        string directory = Path.GetDirectoryName(Path.Combine(StaticUrl.imageFolderPath, selectedRoom.roomTexture));
        // The picked file goes to VrDataHandler.ReplaceImageFile, not back to this handler.
        FileManager.Instance.OpenFile(FileType.image_video, VrDataHandler.Instance.ReplaceImageFile, directory);
    }

    //Audio
    public void AddAudio()
    {
        AudioLibraryHandler.Instance.OpenLibrary(AddAudioDone);
    }

    public void RemoveAudio(string fileName)
    {
        // Audio entries are matched by url, which AddAudioDone keeps unique within each room.
        var tempAudio = selectedRoom.roomAudio.Find(result => result.url == fileName);
        selectedRoom.roomAudio.Remove(tempAudio);
        SetAudioComponent();
    }

    void AddAudioDone(string fileName)
    {
        // Rejects a file that is already in this room, which keeps url unique within roomAudio.
        if (selectedRoom.roomAudio.Exists(result => result.url == fileName))
        {
            MessageHandler.Instance.ActivePanel("Audio already exist!");
            return;
        }
        VrData.RoomAudio tempAudio = new VrData.RoomAudio();
        tempAudio.url = fileName;
        // A new entry starts at volume 100 with looping on; PlayAudioPreview divides the volume by
        // 100 when it is applied.
        tempAudio.volume = 100;
        tempAudio.isLoop = true;
        selectedRoom.roomAudio.Add(tempAudio);
        SetAudioComponent();
    }

    void SetAudioComponent()
    {
        // Returns every current row to the pool and then spawns one row per entry in list order,
        // so after each call the rows match roomAudio.
        ResetAllAudioComponentObj();
        for (int i = 0; i < selectedRoom.roomAudio.Count; i++)
        {
            SpawnAudioComponentButton(selectedRoom.roomAudio[i]);
        }
        // The layout is rebuilt at the end of the frame, after the pooled rows are placed, so the
        // nested content sizes include them.
        StartCoroutine(RebuildAudioLayoutCo());
    }

    public void PlayAudioPreview()
    {
        // Sources are stopped and cleared first, so sounds from a room previewed earlier do not
        // keep playing.
        StopAudioPreview();
        SpawnAudioPreview();
        for (int i = 0; i < selectedRoom.roomAudio.Count; i++)
        {
            // Source i plays entry i. Sources beyond this room's entry count stay stopped with no
            // clip.
            var tempAudio = AudioLibraryHandler.Instance.GetAudioFileByName(selectedRoom.roomAudio[i].url);
            audioSourceList[i].clip = tempAudio.clip;
            audioSourceList[i].volume = selectedRoom.roomAudio[i].volume / 100;
            audioSourceList[i].loop = selectedRoom.roomAudio[i].isLoop;
            audioSourceList[i].Play();
        }
    }

    //preview Audio
    void SpawnAudioPreview()
    {
        for (int i = 0; i < selectedRoom.roomAudio.Count; i++)
        {
            // Adds sources only until the list is as long as roomAudio. Extra sources left from a
            // larger room are kept for reuse.
            if (audioSourceList.Count < selectedRoom.roomAudio.Count)
            {
                AudioSource newAudio = gameObject.AddComponent<AudioSource>();
                audioSourceList.Add(newAudio);
            }
        }
    }

    void StopAudioPreview()
    {
        for (int i = 0; i < audioSourceList.Count; i++)
        {
            audioSourceList[i].Stop();
            audioSourceList[i].clip = null;
        }
    }


    IEnumerator RebuildAudioLayoutCo()
    {
        // Waiting until the end of the frame lets the newly parented rows register before the
        // forced rebuild.
        yield return new WaitForEndOfFrame();
        // The inner audio list is rebuilt before the outer body, so the body picks up the list's
        // new size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(inputAudioContent);
        LayoutRebuilder.ForceRebuildLayoutImmediate(bodyContent);
    }

    AudioComponentObj SpawnAudioComponentButton(VrData.RoomAudio audio)
    {
        Transform buttonTransform = audioComponentPool.GetObjectFromPool().transform;
        buttonTransform.SetParent(audioComponentContent);
        // Scale and position are reset because a pooled object keeps the values it had under its
        // previous parent.
        buttonTransform.localScale = Vector3.one;
        buttonTransform.localPosition = Vector3.zero;
        buttonTransform.SetAsLastSibling();
        AudioComponentObj output = buttonTransform.GetComponent<AudioComponentObj>();
        output.InitObj(audio);
        output.StopAudio();
        return output;
    }

    void ResetAllAudioComponentObj()
    {
        // Collects every row under the content. AddObjectToPool takes each one back so
        // SpawnAudioComponentButton can reuse it.
        var tempComponent = audioComponentContent.GetComponentsInChildren<AudioComponentObj>();
        for (int i = 0; i < tempComponent.Length; i++)
        {
            audioComponentPool.AddObjectToPool(tempComponent[i].gameObject);
        }
    }

    /// <summary>
    /// Checks only the last character, the one just typed, and removes it unless it is a digit,
    /// letter or whitespace.
    /// </summary>
    void CheckDigitLetterSpaceCharacter(InputField inputField)
    {
        if (inputField.text.Length > 0)
        {
            var c = inputField.text[inputField.text.Length - 1];
            if (char.IsDigit(c) || char.IsLetter(c) || char.IsWhiteSpace(c))
            {
                // allowed input
            }
            else
            {
                CullLastChar(inputField);
            }
        }
    }

    void CullLastChar(InputField inputField)
    {
        inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);
    }

    public void ActiveInfo(bool isActive)
    {
        if (isActive)
        {
            // Help index 1 selects this panel's entry in RotateHelp's object list.
            StaticData.helpIndexCode = 1;
            StaticData.currentButtonTransform = buttonInfo.transform;
            OnButtonInfoEnter.Raise();
        }
        else
        {
            OnButtonInfoExit.Raise();
        }
    }

    /// <summary>
    /// Counts up from 2 and skips the selected room, so renaming a room to its own name keeps that
    /// name. For example, "Hall" gives "Hall (3)" when "Hall" and "Hall (2)" are taken by other
    /// rooms. The result is also written back into the name input.
    /// </summary>
    string SetAvailableSceneName(string sceneName)
    {
        var availableName = sceneName;
        int tempIndex = 1;
        var scenes = SessionHandler.Instance.VrDataRoomList;
        while (scenes.Any(res => res != selectedRoom && res.roomName == availableName))
        {
            tempIndex++;
            availableName = sceneName + " (" + tempIndex + ")";
        }

        inputName.text = availableName;
        return availableName;
    }
}
