/*
 * Editor popup for one room-info hotspot, kept as a single instance. OpenConfigure stores the
 * data, shows the form and preview, fills the input fields and routes the back action to
 * CloseConfigure. Typing refreshes the preview from a throwaway RoomInfo, so the stored data
 * changes only in OnSave. OnSave also updates the current hotspot's title before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using static VrData;

public class ConfigRoomInfoPopup : MonoBehaviour
{
    public static ConfigRoomInfoPopup Instance { private set; get; }

    [SerializeField]
    private InputField input_Title;

    [SerializeField]
    private InputField input_Info;

    [SerializeField]
    private Image content_Edit;

    [SerializeField]
    private GameObject configureTextPopup;

    [SerializeField]
    private ConfigRoomInfo configureRoomInfo;

    private RoomInfo currentRoomInfo;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

        configureTextPopup.SetActive(false);
        configureRoomInfo.gameObject.SetActive(false);
    }

    public void CloseConfigure()
    {
        // Undoes OpenConfigure: re-enables the edit panel image, hides both views and clears the
        // back action.
        content_Edit.enabled = true;

        configureTextPopup.SetActive(false);
        configureRoomInfo.gameObject.SetActive(false);

        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenConfigure(RoomInfo _currentRoomInfo)
    {
        content_Edit.enabled = false;

        currentRoomInfo = _currentRoomInfo;

        configureTextPopup.SetActive(true);
        configureRoomInfo.gameObject.SetActive(true);

        configureRoomInfo.InitHandler(currentRoomInfo);

        BackHandler.Instance.AssignBackEvent(CloseConfigure);

        InitHandler();
    }

    private void InitHandler()
    {
        input_Title.text = currentRoomInfo.title;
        input_Info.text = currentRoomInfo.info;

    }

    public void OnTextFieldEdit()
    {
        // Built fresh so the preview can show unsaved text without touching currentRoomInfo.
        RoomInfo roomInfo = new RoomInfo();
        roomInfo.title = input_Title.text;
        roomInfo.info = input_Info.text;

        configureRoomInfo.UpdatePreview(roomInfo);
    }

    public void OnSave()
    {
        currentRoomInfo.title = input_Title.text;
        currentRoomInfo.info = input_Info.text;
        StaticData.currentHotspotObj.UpdateTitle(currentRoomInfo.title);
        CloseConfigure();
    }
}
