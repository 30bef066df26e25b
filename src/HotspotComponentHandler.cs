/*
 * Lists and manages the hotspots of the room picked through a scene thumbnail, kept as a single
 * instance. Selecting a thumbnail reads StaticData, fetches that room's data and rebuilds the list
 * from four data lists: room buttons, info, image slide popups and video slide popups. List
 * entries and their preview buttons come from two object pools. Adds and deletes change both the
 * room data and the pooled objects. The handler tracks the selected entry so the previous one is
 * deselected.
 */
using System.Collections.Generic;
using UnityEngine;
using static VrData;

public class HotspotComponentHandler : MonoBehaviour
{
    public static HotspotComponentHandler Instance { private set; get; }

    [Header("Hotspot Component")]
    [SerializeField]
    private RectTransform hotspotComponentContent;

    [SerializeField]
    private ObjectPool hotspotPool;

    [SerializeField]
    private Transform hotspotButtonContent;

    [SerializeField]
    private ObjectPool hotspotButtonPool;
    [Header("Player & Camera Transform")]
    [SerializeField]
    private Transform playerTransform;

    [SerializeField]
    private Transform camTransform;

    /// <summary>
    /// Room whose data lists every spawn, add and delete works on; null after ResetAllData.
    /// </summary>
    private RoomComponent selectedRoom;
    private SceneThumbnail currentSceneThumbnail;
    private HotspotObj currentHotspotObj;

    private void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(this); }
    }

    public void ResetAllData()
    {
        // Clears references only; pooled entries stay until the next rebuild.
        selectedRoom = null;

        currentSceneThumbnail = null;

        currentHotspotObj = null;
    }

    public void OnSelectThumbnail()
    {
        currentSceneThumbnail = StaticData.currentSceneThumbnail;
        selectedRoom = currentSceneThumbnail.GetVrRoom();
        // Selection is dropped because any old entry belongs to the previous room.
        currentHotspotObj = null;

        SpawnAllHotspotObj();
    }

    public void RefreshContentRect()
    {
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(hotspotComponentContent);
    }

    public void SpawnAllHotspotObj()
    {
        // Existing entries go back to the pool first, so a rebuild never duplicates them.
        ResetAllHotspotObj();

        // Entries are added in this order: room buttons, info, image slides, video slides. All of
        // them start deselected.
        for (int i = 0; i < selectedRoom.roomButton.Count; i++)
        {
            SpawnHotspotObj(selectedRoom.roomButton[i]);
        }

        for (int i = 0; i < selectedRoom.roomInfo.Count; i++)
        {
            SpawnHotspotObj(selectedRoom.roomInfo[i]);
        }

        for (int i = 0; i < selectedRoom.imageSlidePopup.Count; i++)
        {
            SpawnHotspotObj(selectedRoom.imageSlidePopup[i]);
        }

        for (int i = 0; i < selectedRoom.videoSlidePopup.Count; i++)
        {
            SpawnHotspotObj(selectedRoom.videoSlidePopup[i]);
        }
    }

    public void AddNewHotspot()
    {
        RoomButton roomButton = new RoomButton();

        // The new hotspot faces where the user is looking. It is added to the room data before its
        // entry is spawned and selected.
        roomButton.buttonRotation = GetButtonRotationByCamera();

        roomButton.roomTargetIndex = 0;
        selectedRoom.roomButton.Add(roomButton);
        SpawnHotspotObj(roomButton, true);
    }

    /// <summary>
    /// Pitch comes from the camera and yaw from the player, each taken relative to the room
    /// rotation. Each is wrapped into (-180, 180] for inputs within one turn. For example, camera x
    /// 350 with room x 0 gives -10, and a raw 180 goes to -180 and then back to 180.
    /// </summary>
    private Vector3 GetButtonRotationByCamera()
    {
        float rotationX = camTransform.eulerAngles.x - selectedRoom.roomRotation.x;
        rotationX = (rotationX >= 180) ? rotationX - 360 : rotationX;
        rotationX = (rotationX <= -180) ? rotationX + 360 : rotationX;

        float rotationY = playerTransform.eulerAngles.y - selectedRoom.roomRotation.y;
        rotationY = (rotationY >= 180) ? rotationY - 360 : rotationY;
        rotationY = (rotationY <= -180) ? rotationY + 360 : rotationY;

        return new Vector3(rotationX, rotationY, 0);
    }
    private void SpawnHotspotObj(RoomButton roomButton, bool isSelect = false)
    {
        // All four overloads share this setup and differ only in which InitObj overload they call
        // and with what arguments.
        Transform hotspotObj = hotspotPool.GetObjectFromPool().transform;
        hotspotObj.SetParent(hotspotComponentContent);
        hotspotObj.localScale = Vector3.one;
        hotspotObj.SetAsLastSibling();

        HotspotObj hotspot = hotspotObj.GetComponent<HotspotObj>();
        hotspot.InitObj(roomButton, true);
        if (isSelect)
        {
            hotspot.SelectHotspot();
        }
        else
        {
            hotspot.DeselectHotspot();
        }
    }

    private void SpawnHotspotObj(RoomInfo roomInfo, bool isSelect = false)
    {
        Transform hotspotObj = hotspotPool.GetObjectFromPool().transform;
        hotspotObj.SetParent(hotspotComponentContent);
        hotspotObj.localScale = Vector3.one;
        hotspotObj.SetAsLastSibling();

        HotspotObj hotspot = hotspotObj.GetComponent<HotspotObj>();
        hotspot.InitObj(roomInfo);
        if (isSelect)
        {
            hotspot.SelectHotspot();
        }
        else
        {
            hotspot.DeselectHotspot();
        }
    }

    private void SpawnHotspotObj(ImageSlidePopup imageSlidePopup, bool isSelect = false)
    {
        Transform hotspotObj = hotspotPool.GetObjectFromPool().transform;
        hotspotObj.SetParent(hotspotComponentContent);
        hotspotObj.localScale = Vector3.one;
        hotspotObj.SetAsLastSibling();

        HotspotObj hotspot = hotspotObj.GetComponent<HotspotObj>();
        hotspot.InitObj(imageSlidePopup);
        if (isSelect)
        {
            hotspot.SelectHotspot();
        }
        else
        {
            hotspot.DeselectHotspot();
        }
    }

    private void SpawnHotspotObj(VideoSlidePopup videoSlidePopup, bool isSelect = false)
    {
        Transform hotspotObj = hotspotPool.GetObjectFromPool().transform;
        hotspotObj.SetParent(hotspotComponentContent);
        hotspotObj.localScale = Vector3.one;
        hotspotObj.SetAsLastSibling();

        HotspotObj hotspot = hotspotObj.GetComponent<HotspotObj>();
        hotspot.InitObj(videoSlidePopup);
        if (isSelect)
        {
            hotspot.SelectHotspot();
        }
        else
        {
            hotspot.DeselectHotspot();
        }
    }

    public HotspotButton SpawnHotspotButton(HotspotObj hotspotObj)
    {
        // Preview buttons live under their own content, separate from the list entries, and the
        // created button is returned to the caller.
        Transform hotspotPreviewObj = hotspotButtonPool.GetObjectFromPool().transform;
        hotspotPreviewObj.SetParent(hotspotButtonContent);
        hotspotPreviewObj.localScale = Vector3.one;
        hotspotPreviewObj.localPosition = Vector3.zero;
        hotspotPreviewObj.SetAsLastSibling();

        HotspotButton hotspotButton = hotspotPreviewObj.GetComponent<HotspotButton>();
        hotspotButton.InitObj(hotspotObj);

        return hotspotButton;
    }

    public void DeleteHotspotPreviewComponent(HotspotObj hotspotObj)
    {
        hotspotButtonPool.AddObjectToPool(hotspotObj.hotspotButton.gameObject);
    }

    public void ResetAllHotspotObj()
    {
        // Each entry releases its preview button before going back to the pool.
        HotspotObj[] hotspotsObj = hotspotComponentContent.GetComponentsInChildren<HotspotObj>();
        for (int i = 0; i < hotspotsObj.Length; i++)
        {
            hotspotsObj[i].DeleteHotspotButton();
            hotspotPool.AddObjectToPool(hotspotsObj[i].gameObject);
        }
    }

    public void SelectHospot(HotspotObj hotspotObj)
    {
        // Re-selecting the current entry does nothing; otherwise the previous entry is deselected.
        // The new entry's highlight is not set here.
        if (currentHotspotObj == hotspotObj)
        {
            return;
        }

        if (currentHotspotObj != null)
        {
            currentHotspotObj.DeselectHotspot();
        }

        currentHotspotObj = hotspotObj;
    }

    public void DeleteHostpot(HotspotObj hotspotObj, RoomButton roomButton)
    {
        // Each DeleteHostpot overload removes the item from its room list, releases the entry's
        // preview button, then returns the entry to the pool.
        selectedRoom.roomButton.Remove(roomButton);
        hotspotObj.DeleteHotspotButton();
        hotspotPool.AddObjectToPool(hotspotObj.gameObject);
    }

    public void DeleteHostpot(HotspotObj hotspotObj, RoomInfo roomInfo)
    {
        selectedRoom.roomInfo.Remove(roomInfo);
        hotspotObj.DeleteHotspotButton();
        hotspotPool.AddObjectToPool(hotspotObj.gameObject);
    }

    public void DeleteHostpot(HotspotObj hotspotObj, ImageSlidePopup imageSlidePopup)
    {
        selectedRoom.imageSlidePopup.Remove(imageSlidePopup);
        hotspotObj.DeleteHotspotButton();
        hotspotPool.AddObjectToPool(hotspotObj.gameObject);
    }

    public void DeleteHostpot(HotspotObj hotspotObj, VideoSlidePopup videoPopups)
    {
        selectedRoom.videoSlidePopup.Remove(videoPopups);
        hotspotObj.DeleteHotspotButton();
        hotspotPool.AddObjectToPool(hotspotObj.gameObject);
    }

    public RoomComponent GetSelectRoom()
    {
        return selectedRoom;
    }
}
