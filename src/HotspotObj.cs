/*
 * Drives one editable hotspot row in the editor panel, bound to a single room data object: a
 * navigation button, a text popup, an image slide popup or a video slide popup. An InitObj
 * overload clears the old links, stores the data, sets the kind, title and rotation fields, asks
 * HotspotComponentHandler for a matching scene button, fills the dropdowns and sizes the row.
 * Later edits (rotation fields, target room, kind) are written straight into the bound data
 * object, and the spawned button is then told to refresh. Selection, interaction, popup
 * configuration and deletion all dispatch on the current kind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HotspotObj : MonoBehaviour
{
    /// <summary>
    /// Current hotspot kind; every switch here picks its data object by it, so it must match the
    /// data reference that is set. Its int value is also used as the click-type dropdown index.
    /// </summary>
    [SerializeField] HotspotType type;
    [SerializeField] Transform buttonInfo;
    [SerializeField] GameEvent OnButtonInfoEnter;
    [SerializeField] GameEvent OnButtonInfoExit;

    [Header("Header")]
    [SerializeField] Text textName;

    [Header("Background")]
    [SerializeField] Image header;
    [SerializeField] Image body;

    [Header("Rotation")]
    [SerializeField] InputField inputRotationX;
    [SerializeField] InputField inputRotationY;

    [Header("Mouse Click Component")]
    [SerializeField] Dropdown dropdownClickType;
    [SerializeField] Dropdown dropdownClickNavigation;
    [SerializeField] GameObject buttonConfigurePopup;

    [Header("Expand/Shrink Component")]
    [SerializeField] Sprite spriteUp;
    [SerializeField] Sprite spriteDown;
    [SerializeField] Image imageToggle;
    /// <summary>
    /// Row heights for the expanded and shrunk states; both use xRect as width when applied to
    /// hotSpotObjRect.
    /// </summary>
    [SerializeField] float yExpand;
    [SerializeField] float yShrink;
    [SerializeField] float xRect;
    [SerializeField] RectTransform hotSpotObjRect;

    /// <summary>
    /// Data objects from the room being edited; the init and kind-change paths leave only the one
    /// matching type assigned, and edits write into it directly, with no copy.
    /// </summary>
    VrData.RoomButton roomButton;
    VrData.RoomInfo roomInfo;
    VrData.ImageSlidePopup imageSlidePopup;
    VrData.VideoSlidePopup videoSlidePopup;

    /// <summary>
    /// Captured in Awake so SelectHotspot can restore the colours that DeselectHotspot sets to
    /// clear.
    /// </summary>
    Color defaultColorHeader;
    Color defaultColorBody;

    public Vector3 hotspotRotation { get; private set; }
    public HotspotButton hotspotButton { get; private set; }

    #region Unity Callback
    void Awake()
    {
        defaultColorHeader = header.color;
        defaultColorBody = body.color;
    }

    /// <summary>
    /// When a room button is attached, the navigation options and title are rebuilt from the
    /// current scenario list and room list each time the row is enabled.
    /// </summary>
    void OnEnable()
    {
        if (roomButton != null)
        {
            dropdownClickNavigation.ClearOptions();
            dropdownClickNavigation.AddOptions(VrDataHandler.Instance.scenarioNameList);
            dropdownClickNavigation.value = roomButton.roomTargetIndex;

            string title = SessionHandler.Instance.VrDataRoomList[roomButton.roomTargetIndex].roomName;
            UpdateTitle(title);
        }
    }
    #endregion

    public void DeleteHotspotButton()
    {
        HotspotComponentHandler.Instance.DeleteHotspotPreviewComponent(this);
    }

    #region Set Component

    /// <summary>
    /// Order matters: links are cleared and the new data and kind are set before the scene button
    /// is spawned and the dropdowns are filled, so both see the new kind. Only this overload can
    /// start expanded; the others always shrink.
    /// </summary>
    public void InitObj(VrData.RoomButton _roomButton, bool isExpand = false)
    {
        // Set edibale field
        ClearReference();
        SetAsRoomButton(_roomButton);

        // Spawn hotspot button
        SpawnHotspotButton();
        
        // Set Dropdown
        SetDropdownClick();

        // Adjust obj identity
        if (isExpand)
            OnExpand();
        else
            OnShrink();
    }

    public void InitObj(VrData.RoomInfo _roomInfo)
    {
        // Set edibale field
        ClearReference();
        SetAsRoomInfo(_roomInfo);

        // Spawn hotspot button
        SpawnHotspotButton();

        // Set Dropdown
        SetDropdownClick();

        // Adjust obj identity
        OnShrink();
    }

    public void InitObj(VrData.ImageSlidePopup _imageSlidePopup)
    {
        // Set edibale field
        ClearReference();
        SetAsImageSlidePopup(_imageSlidePopup);

        // Spawn hotspot button
        SpawnHotspotButton();

        // Set Dropdown
        SetDropdownClick();

        // Adjust obj identity
        OnShrink();
    }

    public void InitObj(VrData.VideoSlidePopup _videoSlidePopup)
    {
        // Set edibale field
        ClearReference();
        SetAsVideoSlidePopup(_videoSlidePopup);

        // Spawn hotspot button
        SpawnHotspotButton();

        // Set Dropdown
        SetDropdownClick();

        // Adjust obj identity
        OnShrink();
    }

    /// <summary>
    /// The click-type list is rebuilt from the enum on each call. The navigation list is filled
    /// only when a room button is bound, and it selects the stored target index.
    /// </summary>
    void SetDropdownClick()
    {
        // Define "On Click" type
        dropdownClickType.ClearOptions();
        dropdownClickType.AddOptions(GetHotspotTypeNames());
        dropdownClickType.value = (int)type;

        // Define "On Click" navigation
        if (roomButton != null)
        {
            dropdownClickNavigation.ClearOptions();
            dropdownClickNavigation.AddOptions(VrDataHandler.Instance.scenarioNameList);
            dropdownClickNavigation.value = roomButton.roomTargetIndex;
        }
    }

    List<string> GetHotspotTypeNames()
    {
        List<string> names = new List<string>();
        // Enum.GetValues returns members sorted by value, so option index i matches (int)type only
        // while the values run 0, 1, 2… with no gaps.
        List<HotspotType> values = System.Enum.GetValues(typeof(HotspotType)).Cast<HotspotType>().ToList();
        for (int i = 0; i < values.Count; i++)
        {
            names.Add(GetHotspotTypeName(values[i]));
        }

        return names;
    }

    string GetHotspotTypeName(HotspotType type)
    {
        // Splits the enum name into words: the first pass separates a run of capitals from a
        // following capitalised word, and the second puts a space after each lowercase letter that
        // is followed by a non-lowercase one; for example "TextPopup" becomes "Text Popup".
        return System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Enum.GetName(typeof(HotspotType), type), "(\\P{Ll})(\\P{Ll}\\p{Ll})", "$1 $2"), "(\\p{Ll})(\\P{Ll})", "$1 $2");
    }

    private void SpawnHotspotButton()
    {
        // The handler receives this row and returns the button it created, which is kept for
        // rotation, sprite and selection updates.
        hotspotButton = HotspotComponentHandler.Instance.SpawnHotspotButton(this);
    }

    void ClearReference()
    {
        // Every link is reset so a reused row never keeps data from its previous kind.
        roomButton = null;
        roomInfo = null;
        imageSlidePopup = null;
        videoSlidePopup = null;
    }

    /// <summary>
    /// The kind is set before the title and rotation because UpdateTitle appends the kind name and
    /// SetFieldRotation chooses its target by kind. Navigation rows show the target dropdown and
    /// hide the popup-configure button; the three popup kinds do the reverse.
    /// </summary>
    void SetAsRoomButton(VrData.RoomButton _roomButton)
    {
        roomButton = _roomButton;

        // Set type
        type = HotspotType.Navigation;

        // Set title
        string title = SessionHandler.Instance.VrDataRoomList[roomButton.roomTargetIndex].roomName;
        UpdateTitle(title);

        // Set rotation
        SetFieldRotation(roomButton.buttonRotation);

        // Show component
        dropdownClickNavigation.gameObject.SetActive(true);

        // Hide component
        buttonConfigurePopup.SetActive(false);
    }

    void SetAsRoomInfo(VrData.RoomInfo _roomInfo)
    {
        roomInfo = _roomInfo;

        // Set type
        type = HotspotType.TextPopup;

        // Set title
        UpdateTitle(roomInfo.title);

        // Set rotation
        SetFieldRotation(roomInfo.buttonRotation);

        // Hide component
        dropdownClickNavigation.gameObject.SetActive(false);

        // Show component
        buttonConfigurePopup.SetActive(true);
    }

    void SetAsImageSlidePopup(VrData.ImageSlidePopup _imageSlidePopup)
    {
        imageSlidePopup = _imageSlidePopup;

        // Set type
        type = HotspotType.ImagePopup;

        // Set title
        UpdateTitle(imageSlidePopup.content.title);

        // Set rotation
        SetFieldRotation(imageSlidePopup.iconRotation);

        // Hide component
        dropdownClickNavigation.gameObject.SetActive(false);

        // Show component
        buttonConfigurePopup.SetActive(true);
    }

    void SetAsVideoSlidePopup(VrData.VideoSlidePopup _videoSlidePopup)
    {
        videoSlidePopup = _videoSlidePopup;

        // Set type
        type = HotspotType.VideoPopup;

        // Set title
        UpdateTitle(videoSlidePopup.content.title);

        // Set rotation
        SetFieldRotation(videoSlidePopup.iconRotation);

        // Hide component
        dropdownClickNavigation.gameObject.SetActive(false);

        // Show component
        buttonConfigurePopup.SetActive(true);
    }
    #endregion

    #region Title Function
    /// <summary>
    /// A title over 25 characters is cut to its first 20 plus "...", so a 30-character title shows
    /// as 23 characters followed by " (Text Popup)". A null or empty title shows only the kind
    /// name.
    /// </summary>
    public void UpdateTitle(string title)
    {
        // Shorten title
        if (!string.IsNullOrEmpty(title))
        {
            if (title.Length > 25)
                title = title.Substring(0, 20) + "...";

            textName.text = title + " (" + GetHotspotTypeName(type) + ")";
        }
        else
        {
            // Set Text = Type
            textName.text = GetHotspotTypeName(type);
        }
    }

    #endregion

    #region Rotation Function
    /// <summary>
    /// This shows x and y in the input fields and copies the full vector, z included, into the
    /// bound data object. It does not move the scene button; OnUpdateRotation does that.
    /// </summary>
    public void SetFieldRotation(Vector3 rotation)
    {
        // Update field rotation
        hotspotRotation = rotation;
        inputRotationX.text = hotspotRotation.x.ToString();
        inputRotationY.text = hotspotRotation.y.ToString();

        switch (type)
        {
            case HotspotType.Navigation:
                roomButton.buttonRotation = hotspotRotation;
                break;
            case HotspotType.TextPopup:
                roomInfo.buttonRotation = hotspotRotation;
                break;
            case HotspotType.ImagePopup:
                imageSlidePopup.iconRotation = hotspotRotation;
                break;
            case HotspotType.VideoPopup:
                videoSlidePopup.iconRotation = hotspotRotation;
                break;
        }
    }

    public void OnUpdateRotation()
    {
        // If a field does not parse, TryParse leaves the value at 0, so invalid text becomes 0.
        float.TryParse(inputRotationX.text, out float x);
        // This folds the angle toward the -180..180 range with a single shift, for example 270 →
        // -90, and on the next line -200 → 160.
        x = x >= 180 ? x - 360 : x;
        x = x <= -180 ? x + 360 : x;

        float.TryParse(inputRotationY.text, out float y);
        y = y >= 180 ? y - 360 : y;
        y = y <= -180 ? y + 360 : y;

        // Only x and y come from the fields; z keeps its previous value.
        hotspotRotation = new Vector3(x, y, hotspotRotation.z);

        switch(type)
        {
            case HotspotType.Navigation:
                roomButton.buttonRotation = hotspotRotation;
                break;
            case HotspotType.TextPopup:
                roomInfo.buttonRotation = hotspotRotation;
                break;
            case HotspotType.ImagePopup:
                imageSlidePopup.iconRotation = hotspotRotation;
                break;
            case HotspotType.VideoPopup:
                videoSlidePopup.iconRotation = hotspotRotation;
                break;
        }

        // The data is written before the scene button is told to update, so the button reads the
        // new value.
        hotspotButton.UpdateRotation();
    }
    #endregion

    #region Expand & Shrink Function
    /// <summary>
    /// The toggle sprite acts as the layout state: spriteDown is shown while expanded, so clicking
    /// then shrinks the row.
    /// </summary>
    public void OnLayoutToggle()
    {
        if (imageToggle.sprite == spriteDown)
            OnShrink();
        else
            OnExpand();
    }
    #endregion

    #region Click Event
    public void OnDropdownClickNavigationEdit()
    {
        // The value is the option index in scenarioNameList, which is also used as an index into
        // the session room list when building the title.
        roomButton.roomTargetIndex = dropdownClickNavigation.value;
    }

    /// <summary>
    /// Changing the kind replaces the data object in the selected room: the old entry is removed,
    /// and a new one of the chosen kind is created with the current rotation, added to the room and
    /// bound. Choosing the kind that is already set does nothing.
    /// </summary>
    public void OnDropdownClickTypeEdit()
    {
        if ((int)type == dropdownClickType.value)
            return;

        type = (HotspotType)dropdownClickType.value;
        VrData.RoomComponent selectedRoom = HotspotComponentHandler.Instance.GetSelectRoom();

        switch (type)
        {
            case HotspotType.Navigation:
                ClearComponentData(selectedRoom);

                VrData.RoomButton newRoomButton = new VrData.RoomButton();
                newRoomButton.buttonRotation = hotspotRotation;
                // A new navigation button always targets the room at index 0 until the user
                // changes the dropdown.
                newRoomButton.roomTargetIndex = 0;
                selectedRoom.roomButton.Add(newRoomButton);

                SetAsRoomButton(newRoomButton);

                break;
            case HotspotType.TextPopup:
                ClearComponentData(selectedRoom);

                VrData.RoomInfo newRoomInfo = new VrData.RoomInfo();
                newRoomInfo.buttonRotation = hotspotRotation;
                selectedRoom.roomInfo.Add(newRoomInfo);

                SetAsRoomInfo(newRoomInfo);

                break;
            case HotspotType.ImagePopup:
                ClearComponentData(selectedRoom);

                VrData.ImageSlidePopup newImageSlidePopup = new VrData.ImageSlidePopup();
                newImageSlidePopup.iconRotation = hotspotRotation;
                selectedRoom.imageSlidePopup.Add(newImageSlidePopup);

                SetAsImageSlidePopup(newImageSlidePopup);

                break;
            case HotspotType.VideoPopup:
                ClearComponentData(selectedRoom);

                VrData.VideoSlidePopup newVideoSlidePopup = new VrData.VideoSlidePopup();
                newVideoSlidePopup.iconRotation = hotspotRotation;
                selectedRoom.videoSlidePopup.Add(newVideoSlidePopup);

                SetAsVideoSlidePopup(newVideoSlidePopup);

                break;
        }

        // The scene button is told to update its sprite after the new kind and data are bound.
        hotspotButton.UpdateSprite();
    }

    /// <summary>
    /// Each list is checked separately, and a link is nulled only when its object was found in the
    /// selected room and removed from it.
    /// </summary>
    void ClearComponentData(VrData.RoomComponent selectedRoom)
    {
        if (selectedRoom.roomButton.Contains(roomButton))
        {
            selectedRoom.roomButton.Remove(roomButton);
            roomButton = null;
        }

        if (selectedRoom.roomInfo.Contains(roomInfo))
        {
            selectedRoom.roomInfo.Remove(roomInfo);
            roomInfo = null;
        }

        if (selectedRoom.imageSlidePopup.Contains(imageSlidePopup))
        {
            selectedRoom.imageSlidePopup.Remove(imageSlidePopup);
            imageSlidePopup = null;
        }

        if (selectedRoom.videoSlidePopup.Contains(videoSlidePopup))
        {
            selectedRoom.videoSlidePopup.Remove(videoSlidePopup);
            videoSlidePopup = null;
        }
    }
    #endregion

    #region HotSpotObj
    #region Layout Function
    /// <summary>
    /// The content rect is refreshed after the row height changes.
    /// </summary>
    void OnExpand()
    {
        imageToggle.sprite = spriteDown;
        hotSpotObjRect.sizeDelta = new Vector2(xRect, yExpand);
        HotspotComponentHandler.Instance.RefreshContentRect();
    }

    void OnShrink()
    {
        imageToggle.sprite = spriteUp;
        hotSpotObjRect.sizeDelta = new Vector2(xRect, yShrink);
        HotspotComponentHandler.Instance.RefreshContentRect();
    }
    #endregion
    #endregion

    /// <summary>
    /// Restores the colours captured in Awake, selects the scene button and then registers this row
    /// with the handler as the selected one.
    /// </summary>
    public void SelectHotspot()
    {
        header.color = defaultColorHeader;
        body.color = defaultColorBody;

        // Select hotspot button
        hotspotButton.SelectHotspot();

        // Add event to HotspotComponentHandler
        HotspotComponentHandler.Instance.SelectHospot(this);
    }

    public void DeselectHotspot()
    {
        header.color = Color.clear;
        body.color = Color.clear;

        // Deselect hotspot button
        hotspotButton.DeselectHotspot();
    }

    #region Interact Hotspot
    /// <summary>
    /// The parameter shadows the hotspotButton property, so popups open on the button that was
    /// passed in. A navigation hotspot instead selects the target scenario thumbnail and plays the
    /// audio preview.
    /// </summary>
    public void InteractHotspot(HotspotButton hotspotButton)
    {
        switch (type)
        {
            case HotspotType.Navigation:
                SceneListHandler.Instance.GetThumbnailByIndex(roomButton.roomTargetIndex).SelectScenario();
                SceneComponentHandler.Instance.PlayAudioPreview();
                break;
            case HotspotType.TextPopup:
                hotspotButton.OpenRoomInfo(roomInfo);
                break;
            case HotspotType.ImagePopup:
                hotspotButton.OpenImage(imageSlidePopup);
                break;
            case HotspotType.VideoPopup:
                hotspotButton.OpenVideo(videoSlidePopup);
                break;
        }
    }
    #endregion

    #region Self-Destruct Function
    /// <summary>
    /// The row is stored in StaticData before the kind's configure popup opens. A navigation
    /// hotspot opens nothing here, and its configure button is hidden anyway.
    /// </summary>
    public void ConfigurePopup()
    {
        StaticData.currentHotspotObj = this;

        switch (type)
        {
            case HotspotType.TextPopup:
                ConfigRoomInfoPopup.Instance.OpenConfigure(roomInfo);
                break;
            case HotspotType.ImagePopup:
                ConfigImagePopup.Instance.OpenConfigure(imageSlidePopup);
                break;
            case HotspotType.VideoPopup:
                ConfigVideoPopup.Instance.OpenConfigure(videoSlidePopup);
                break;
        }
    }

    public void ConfirmDeleteHotspot()
    {
        // Deletion runs only from the confirmation callback.
        ConfirmationHandler.Instance.ActivePanel(
              "Delete hotspot?",
              () => DeleteHotspot(),
              confirmButtonColor: false);
    }    

    /// <summary>
    /// The handler receives this row together with the data object that matches its kind.
    /// </summary>
    void DeleteHotspot()
    {
        switch (type)
        {
            case HotspotType.Navigation:
                HotspotComponentHandler.Instance.DeleteHostpot(this, roomButton);
                break;
            case HotspotType.TextPopup:
                HotspotComponentHandler.Instance.DeleteHostpot(this, roomInfo);
                break;
            case HotspotType.ImagePopup:
                HotspotComponentHandler.Instance.DeleteHostpot(this, imageSlidePopup);
                break;
            case HotspotType.VideoPopup:
                HotspotComponentHandler.Instance.DeleteHostpot(this, videoSlidePopup);
                break;
        }
    }
    #endregion

    /// <summary>
    /// StaticData is filled before the enter event is raised, so listeners can read the help index
    /// and the button position when they handle it.
    /// </summary>
    public void ActiveInfo(bool isActive)
    {
        if (isActive)
        {
            StaticData.helpIndexCode = 0;
            StaticData.currentButtonTransform = buttonInfo.transform;
            OnButtonInfoEnter.Raise();
        }
        else
        {
            OnButtonInfoExit.Raise();
        }
    }

    public HotspotType GetHotspotType()
    {
        return type;
    }
}
