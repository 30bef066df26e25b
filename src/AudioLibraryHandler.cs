/*
 * Singleton that caches mp3 clips read from the audio folder and drives a library panel for
 * picking, adding and deleting them. Opening the panel stores a callback, returns all pooled rows
 * and starts RefreshAudioList. That coroutine decodes each not-yet-cached file once and spawns a
 * row for every file. Rows report selection through OnAudioLibrarySelected, and OnChoose hands the
 * selected file name to the stored callback. Deletion goes through a confirmation dialog, with
 * fileNameCache carrying the chosen name to DeleteAudioByFileName.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Crosstales.FB.Demo;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AudioLibraryHandler : MonoBehaviour
{
    /// <summary>
    /// Pairs a file name, the key for every lookup, with its decoded clip.
    /// </summary>
    [System.Serializable]
    public class AudioFile
    {
        public string fileName;
        public AudioClip clip;
    }

    [SerializeField] private GameObject audioLibrary = null;
    [SerializeField] private Transform audioLibraryContent = null;
    [SerializeField] private ObjectPool audioLibraryObjPool = null;
    [SerializeField] private Image contentEdit = null;
    public static AudioLibraryHandler Instance { get; private set; }
    private List<AudioFile> allAudioFile = new List<AudioFile>();
    private string fileNameCache;

    private AudioLibraryObj audioLibrarySelected;

    /// <summary>
    /// Callback given to OpenLibrary; it receives the chosen file name.
    /// </summary>
    private event System.Action<string> ChooseEvent;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A second instance removes only this component, not its GameObject.
            Destroy(this);
        }
        audioLibrary.SetActive(false);
    }

    public void ResetAllData()
    {
        // Empties the clip cache, so the next refresh decodes every file again.
        allAudioFile.Clear();
        fileNameCache = "";
        audioLibrarySelected = null;
    }

    public IEnumerator InitHandler()
    {
        CloseLibrary();
        // Waits for the whole folder scan, so a caller yielding on this sees a filled cache.
        yield return StartCoroutine(RefreshAudioList());
    }

    public void CloseLibrary()
    {
        contentEdit.enabled = true;
        audioLibrary.SetActive(false);
        ToastMessageHandler.Instance.DeactiveToastMessage();
        // Clears the back action that OpenLibrary assigned.
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenLibrary(System.Action<string> _ChooseEvent)
    {
        contentEdit.enabled = false;
        ChooseEvent = _ChooseEvent;
        audioLibrary.SetActive(true);
        SpawnAllAudioListObj();
        BackHandler.Instance.AssignBackEvent(CloseLibrary);
    }

    #region ADD_AUDIO
    public void UploadNewAudio()
    {
        FileManager.Instance.OpenFile(FileType.audio, AddNewAudio);
    }

    public void AddNewAudio(string url)
    {
        // Spaces are stripped before taking the file name, so the copy is named without them: 'my
        // song.mp3' is stored as 'mysong.mp3'. The source is still read from the unchanged url.
        string fileName = url.Replace(" ", "");
        string fileLocation = Path.Combine(StaticUrl.audioFolderPath, Path.GetFileName(fileName));
        // With overwrite on, a same-named file replaces the old copy. Its clip is not decoded
        // again, because RefreshAudioList skips names already cached.
        File.Copy(url, fileLocation, true);
        SpawnAllAudioListObj();
    }
    #endregion

    #region DELETE_SCENE
    private void DeleteAudioByFileName()
    {
        // fileNameCache was set by ConfirmDeleteAudioByFileName before the dialog invoked this
        // method.
        string path = Path.Combine(StaticUrl.audioFolderPath, fileNameCache);

        if (File.Exists(path))
        {
            File.Delete(path);
            int index = allAudioFile.FindIndex(result => result.fileName == fileNameCache);
            allAudioFile.RemoveAt(index);
            // Strips the file from every room's audio list so no room still refers to it, then has
            // the scene component handler drop it from the open scene.
            foreach (VrData.RoomComponent room in SessionHandler.Instance.VrDataRoomList)
            {
                room.roomAudio.RemoveAll(result => result.url == fileNameCache);
            }
            SceneComponentHandler.Instance.RemoveAudio(fileNameCache);
        }

        SpawnAllAudioListObj();
    }
    #endregion

    #region AUDIO_LIST
    private void SpawnAllAudioListObj()
    {
        // Deselects and forgets the current row, because every row is returned to the pool and
        // spawned again below.
        if (audioLibrarySelected != null)
        {
            audioLibrarySelected.OnDeselect();
            audioLibrarySelected = null;
        }
        ResetAllAudioListObj();
        // Runs as a coroutine without waiting, so rows appear as each file finishes loading.
        StartCoroutine(RefreshAudioList());
    }

    private void SpawnAudioListObj(AudioFile audioFile)
    {
        Transform newObj = audioLibraryObjPool.GetObjectFromPool().transform;
        newObj.SetParent(audioLibraryContent);
        newObj.localScale = Vector3.one;
        newObj.SetAsLastSibling();
        newObj.GetComponent<AudioLibraryObj>().InitObj(audioFile);
    }

    private void ResetAllAudioListObj()
    {
        AudioLibraryObj[] audioLibraryObjs = audioLibraryContent.GetComponentsInChildren<AudioLibraryObj>();

        for (int i = 0; i < audioLibraryObjs.Length; i++)
        {
            audioLibraryObjPool.AddObjectToPool(audioLibraryObjs[i].gameObject);
        }
    }

    private IEnumerator RefreshAudioList()
    {
        // Only .mp3 files are listed, subfolders included; rows follow the order GetFiles returns.
        string[] allAudioFileName = Directory.GetFiles(StaticUrl.audioFolderPath, "*.mp3", SearchOption.AllDirectories);

        for (int i = 0; i < allAudioFileName.Length; i++)
        {

            string fileName = Path.GetFileName(allAudioFileName[i]);
            AudioFile audioFile = new AudioFile();

            // create one time for each audio file
            if (!allAudioFile.Exists(result => result.fileName == fileName))
            {
                string path = string.Format("file://{0}", allAudioFileName[i]);
                using (WWW www = new WWW(path))
                {
                    yield return www;
                    audioFile.fileName = fileName;
                    audioFile.clip = NAudioPlayer.FromMp3Data(www.bytes);
                    allAudioFile.Add(audioFile);
                    ProcessNotifHandler.Instance.ActivePanel("Initializing " + fileName);
                }
            }
            else
            {
                audioFile = allAudioFile.Find(result => result.fileName == fileName);
            }
            SpawnAudioListObj(audioFile);
        }

        // Closes the progress panel once the scan ends, including when no file needed loading.
        ProcessNotifHandler.Instance.Done();
    }

    #endregion

    public void ConfirmDeleteAudioByFileName(string fileName)
    {
        fileNameCache = fileName;
        ConfirmationHandler.Instance.ActivePanel("Delete " + fileNameCache + "?\nAll scene that use this audio will be removed.", DeleteAudioByFileName);
    }

    /// <summary>
    /// Returns null when no cached clip has that name; AudioComponentObj relies on this to show its
    /// missing-file panel.
    /// </summary>
    public AudioFile GetAudioFileByName(string fileName)
    {
        if (allAudioFile.Exists(result => result.fileName == fileName))
        {
            return allAudioFile.Find(result => result.fileName == fileName);
        }
        else
        {
            return null;
        }
    }

    public void Audio()
    {
        if (ChooseEvent != null) ChooseEvent(audioLibrarySelected.GetAudioFileName());
    }

    #region BUTTON_FUNCTION

    public void OnAudioLibrarySelected(AudioLibraryObj obj)
    {
        if (audioLibrarySelected != null && audioLibrarySelected != obj)
        {
            audioLibrarySelected.OnDeselect();
        }

        audioLibrarySelected = obj;
    }

    public void OnChoose()
    {
        // Does nothing without a selected row. The panel closes only when a callback is set, so
        // with no callback it stays open.
        if (audioLibrarySelected == null)
        {
            return;
        }

        if (ChooseEvent != null)
        {
            ChooseEvent(audioLibrarySelected.GetAudioFileName());
            CloseLibrary();
        }
    }
    #endregion
}
