/*
 * Builds and manages the list of scene thumbnails, with one pooled SceneThumbnail per room in the
 * session's room list. Initialisation drops rooms whose image file is gone, saves the trimmed
 * list, caches each remaining texture in turn, spawns all thumbnails with the first one selected,
 * and then fills the scene editor. Adding a scene copies the picked file through VrDataHandler,
 * creates a room with a unique name, caches its texture in a coroutine and spawns its thumbnail
 * selected; duplicating does the same starting from an existing room. SelectThumbnail tracks the
 * single selected thumbnail, publishes it through StaticData and raises the select event.
 */
using Crosstales.FB.Demo;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SceneListHandler : MonoBehaviour
{
    //singleton
    public static SceneListHandler Instance { get; private set; }

    [SerializeField] ObjectPool sceneRoomPool;
    [SerializeField] Transform sceneListContent;
    [SerializeField] GameEvent OnSelectThumbnail;

    /// <summary>
    /// The thumbnail whose outline is on. It is null before the first selection and after the list
    /// is reset.
    /// </summary>
    SceneThumbnail currentSceneThumbnail;
    string pathImageCache;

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
        currentSceneThumbnail = null;
    }

    public IEnumerator InitHandler()
    {
        // Callers can yield on this to wait until every texture is cached and the list is spawned.
        yield return StartCoroutine(InitSceneThumbnailCo());
    }
    
    IEnumerator InitSceneThumbnailCo()
    {
        var sceneList = SessionHandler.Instance.VrDataRoomList;

        // Rooms whose image no longer exists are dropped first, so neither the caching loop nor
        // the thumbnails refer to missing files.
        RemoveUnusedVrRoom(sceneList); //projek > 2.5 punya bug kalo tidak ada gambar tapi scene masih ada
        for (int i = 0; i < sceneList.Count; i++)
        {
            var filePath = Path.Combine(StaticUrl.imageFolderPath, sceneList[i].roomTexture);
            ProcessNotifHandler.Instance.ActivePanel("Initializing " + filePath);
            // Textures are cached one after another, and each waits for the previous one to
            // finish.
            yield return StartCoroutine(VrDataHandler.Instance.SetTextureCachedByPath(filePath));
        }
        // Thumbnails look up their textures by file name, so they are spawned only after the
        // caching loop.
        SpawnAllSpawnSceneThumbnail();
        SceneComponentHandler.Instance.InitSceneComponent();
        ProcessNotifHandler.Instance.Done();
    }

    void RemoveUnusedVrRoom(List<VrData.RoomComponent> sceneList)
    {
        // Rooms are gathered in one pass and removed in a second, so the list is not changed while
        // it is being indexed.
        List<VrData.RoomComponent> tempDeleteList = new List<VrData.RoomComponent>();
        for (int i = 0; i < sceneList.Count; i++)
        {
            var filePath = Path.Combine(StaticUrl.imageFolderPath, sceneList[i].roomTexture);
            if (!File.Exists(filePath))
            {
                tempDeleteList.Add(sceneList[i]);
            }
        }
        for (int i = 0; i < tempDeleteList.Count; i++)
        {
            sceneList.Remove(tempDeleteList[i]);
        }
        // The room list is saved even when nothing was removed.
        SessionHandler.Instance.WriteVrData();
    }

    public void AddScene()
    {
        FileManager.Instance.OpenFile(FileType.image_video, AddSceneDone);
    }

    public void AddSceneDone(string url)
    {
        pathImageCache = url;
        SetNewScene();
    }

    void SetNewScene()
    {

        // Length is in bytes, so any file over 5000000 bytes is rejected before copying, matching
        // the 5MB message.
        if (new FileInfo(pathImageCache).Length > 5000000)
        {
            MessageHandler.Instance.ActivePanel("Max file size is 5MB");
            return;
        }

        VrDataHandler.Instance.CopyImageFile(pathImageCache);

        VrData.RoomComponent tempScene = new VrData.RoomComponent();
        // The name is checked before the room is added, so it only has to differ from existing
        // rooms; for example, "New Room (2)" is used when "New Room" exists.
        tempScene.roomName =  SetAvailableSceneName("New Room");
        // GetLastSaveImagePath is read right after CopyImageFile, so it points at the copy just
        // made. Only its file name is stored.
        tempScene.roomTexture = Path.GetFileName(VrDataHandler.Instance.GetLastSaveImagePath());

        VrDataHandler.Instance.AddNewScene(tempScene);

        // The thumbnail is spawned only after its texture is cached, so it appears a little later
        // than the room is added.
        StartCoroutine(SpawnNewSceneThumbnailCoroutine(VrDataHandler.Instance.GetLastSaveImagePath(), tempScene));

        VrDataHandler.Instance.SetScenarioNameList();  
    }

    public void SetDuplicateScene(VrData.RoomComponent originalRoom)
    {
        VrDataHandler.Instance.CopyImageFile(Path.Combine(StaticUrl.imageFolderPath, originalRoom.roomTexture));
        // Only the texture is set afterwards; every other field comes from the copy constructor.
        VrData.RoomComponent tempScene = new VrData.RoomComponent(originalRoom);
        tempScene.roomTexture = Path.GetFileName(VrDataHandler.Instance.GetLastSaveImagePath());

        VrDataHandler.Instance.AddNewScene(tempScene);

        StartCoroutine(SpawnNewSceneThumbnailCoroutine(VrDataHandler.Instance.GetLastSaveImagePath(), tempScene));

        VrDataHandler.Instance.SetScenarioNameList();
    }

    IEnumerator SpawnNewSceneThumbnailCoroutine(string path, VrData.RoomComponent sceneRoom)
    {
        ToastMessageHandler.Instance.ActiveToastMessage("processing " + path);
        yield return StartCoroutine(VrDataHandler.Instance.SetTextureCachedByPath(path));
        ToastMessageHandler.Instance.ActiveToastMessageWithTime("processing " + path + " done", 2);
        // The thumbnail is spawned selected, which also makes it the current thumbnail and loads
        // its room into the sphere.
        SpawnSceneThumbnail(sceneRoom, true);
        // reopen Scene Attribute Component 
        SceneComponentHandler.Instance.RefreshScenePanel();
    }

    void SpawnSceneThumbnail(VrData.RoomComponent sceneRoom, bool isSelect = false)
    {
        // A pooled object keeps its scale and position from earlier use, so both are reset, and
        // the new row goes to the end of the list.
        Transform buttonTransform = sceneRoomPool.GetObjectFromPool().transform;
        buttonTransform.SetParent(sceneListContent);
        buttonTransform.localScale = Vector3.one;
        buttonTransform.localPosition = Vector3.zero;
        buttonTransform.SetAsLastSibling();
        SceneThumbnail output = buttonTransform.GetComponent<SceneThumbnail>();
        output.InitScenarioRoomObj(sceneRoom);

        if (isSelect)
        {
            output.SelectScenario();
        }
        else
        {
            output.DeselectScenario();
        }
    }

    public void SpawnAllSpawnSceneThumbnail()
    {
        ResetAllSpawnSceneThumbnail();
        var tempComponent = SessionHandler.Instance.VrDataRoomList;
        for (int i = 0; i < tempComponent.Count; i++)
        {
            // Only the first room is selected; each other thumbnail is left deselected by its
            // initialisation.
            SpawnSceneThumbnail(tempComponent[i], i == 0);
        }
    }

    public void ResetAllSpawnSceneThumbnail()
    {
        // Clearing the selection lets the next SelectThumbnail run even when the pool hands back
        // the same component.
        currentSceneThumbnail = null;
        var tempComponent = sceneListContent.GetComponentsInChildren<SceneThumbnail>();
        for (int i = 0; i < tempComponent.Length; i++)
        {
            sceneRoomPool.AddObjectToPool(tempComponent[i].gameObject);
        }
    }

    public SceneThumbnail GetThumbnailByVrRoom(VrData.RoomComponent roomComponent)
    {
        var tempList = sceneListContent.GetComponentsInChildren<SceneThumbnail>().ToList();
        // Returns null when no spawned thumbnail holds this room.
        return tempList.Find(result => result.GetVrRoom() == roomComponent);
    }

    public SceneThumbnail GetThumbnailByIndex(int index)
    {
        var tempList = sceneListContent.GetComponentsInChildren<SceneThumbnail>().ToList();
        // The index follows child order. An index outside the child count throws.
        return tempList[index];
    }

    public VrData.RoomComponent GetCurrentVrRoom()
    {
        // Requires a selected thumbnail.
        return currentSceneThumbnail.GetVrRoom();
    }

    public void SelectThumbnail(SceneThumbnail thumbnail)
    {
        // Selecting the current thumbnail again does nothing, so the event is not raised a second
        // time.
        if (currentSceneThumbnail == thumbnail) return;

        if (currentSceneThumbnail != null)
        {
            currentSceneThumbnail.DeselectScenario();
        }
        
        currentSceneThumbnail = thumbnail;
        // SceneComponentHandler.OnSelectThumbnail reads the selection from here.
        StaticData.currentSceneThumbnail = currentSceneThumbnail;
        OnSelectThumbnail.Raise();
    }

    string SetAvailableSceneName(string sceneName)
    {
        var availableName = sceneName;
        int tempIndex = 1;
        var scenes = SessionHandler.Instance.VrDataRoomList;
        // Unlike SceneComponentHandler's version, no room is excluded, because the new room is not
        // yet in the list. Numbering starts at "(2)".
        while (scenes.Any(res => res.roomName == availableName))
        {
            tempIndex++;
            availableName = sceneName + " (" + tempIndex + ")";
        }
        return availableName;
    }
}
