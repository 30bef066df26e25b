/*
 * Drives one hotspot marker on the panorama. It shows the HotspotObj's type as a sprite and its
 * stored angles as this transform's rotation. A click goes either to the hotspot's interaction
 * (preview) or to its selection (editing). While editing, a drag publishes this transform through
 * StaticData, raises the editor events and writes the dragged angles back to the HotspotObj. An
 * open popup hides the button canvas until ClosePopUp restores it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotspotButton : MonoBehaviour
{
    //In Editor Event
    [SerializeField]
    GameEvent OnButtonHotspotEnter;

    //In Editor Event
    [SerializeField]
    GameEvent OnButtonHotspotExit;

    //In Editor Event
    [SerializeField]
    GameEvent OnButtonHotspotDrag;

    //In Editor Object
    [SerializeField]
    private GameObject outline;

    //In Editor Object
    [SerializeField]
    private GameObject canvasButton;

    //In Editor Object
    [SerializeField]
    private ConfigRoomInfo configureRoomInfo;

    //In Editor Object
    [SerializeField]
    private ConfigImage configureImage;

    //In Editor Object
    [SerializeField]
    private ConfigVideo configureVideo;

    //In Editor Object
    [SerializeField]
    private HotspotObj hotspotObj;

    //In Editor Object
    [SerializeField]
    private Image image;

    //In Editor Object
    [SerializeField]
    private Sprite img1, img2, img3, img4;

    //In Editor Variable
    [SerializeField]
    bool isPreview;

    /// <summary>
    /// Closes any popup left open from earlier use each time the button is enabled again.
    /// </summary>
    private void OnEnable()
    {
        DeactiveAllPopup();
    }

    public void OnPreview()
    {
        isPreview = true;
        canvasButton.SetActive(true);
        DeactiveAllPopup();
    }

    public void OnMain()
    {
        isPreview = false;
        canvasButton.SetActive(true);
        DeactiveAllPopup();
    }

    /// <summary>
    /// Both mode switches also call this, so a button never enters preview or main mode with a
    /// popup still showing.
    /// </summary>
    public void DeactiveAllPopup()
    {
        configureRoomInfo.canvasInfo.SetActive(false);
        configureImage.canvasImage.SetActive(false);
        configureVideo.canvasVideo.SetActive(false);
    }

    /// <summary>
    /// Must run before the update, select or drag methods, because they all read hotspotObj.
    /// </summary>
    public void InitObj(HotspotObj _hotspotObj)
    {
        hotspotObj = _hotspotObj;
        isPreview = SceneComponentHandler.Instance.isPreview;
        canvasButton.SetActive(true);
        UpdateSprite();
        UpdateRotation();
    }

    public void UpdateSprite()
    {
        switch (hotspotObj.GetHotspotType())
        {
            case HotspotType.Navigation:
                image.sprite = img1;
                break;
            case HotspotType.TextPopup:
                image.sprite = img2;
                break;
            case HotspotType.ImagePopup:
                image.sprite = img3;
                break;
            case HotspotType.VideoPopup:
                image.sprite = img4;
                break;
            // A type not listed here keeps whatever sprite the image already has.
            default:
                break;
        }
    }

    public void UpdateRotation()
    {
        transform.localRotation = Quaternion.Euler(hotspotObj.hotspotRotation);
    }

    /// <summary>
    /// In preview the button passes itself to the hotspot object; in editing mode the click only
    /// selects it.
    /// </summary>
    public void OnSelectHotspotButton()
    {
        if (isPreview)
            hotspotObj.InteractHotspot(this);
        else
            hotspotObj.SelectHotspot();
    }

    /// <summary>
    /// The button canvas stays hidden while the popup is open, and ClosePopUp shows it again.
    /// </summary>
    public void OpenRoomInfo(VrData.RoomInfo roomInfo)
    {
        configureRoomInfo.UpdatePreview(roomInfo);
        configureRoomInfo.canvasInfo.SetActive(true);
        canvasButton.SetActive(false);
    }


    public void OpenImage(VrData.ImageSlidePopup imagePopup)
    {
        configureImage.UpdatePreview(imagePopup);
        configureImage.canvasImage.SetActive(true);
        canvasButton.SetActive(false);
    }

    public void OpenVideo(VrData.VideoSlidePopup videoPopup)
    {
        configureVideo.UpdatePreview(videoPopup);
        configureVideo.canvasVideo.SetActive(true);
        canvasButton.SetActive(false);
    }

    public void SelectHotspot()
    {
        outline.SetActive(true);
    }

    public void DeselectHotspot()
    {
        outline.SetActive(false);
    }

    public void ClosePopUp(GameObject popup)
    {
        popup.SetActive(false);
        canvasButton.SetActive(true);
    }

    /// <summary>
    /// In preview the shared transform is never set, so OnButtonDrag cannot rotate a hotspot there.
    /// </summary>
    public void OnButtonStartDrag()
    {
        if (isPreview)
            return;

        StaticData.currentButtonHotspotTransform = transform;
        OnButtonHotspotEnter.Raise();
    }

    public void OnButtonEndDrag()
    {
        if (isPreview)
            return;

        StaticData.currentButtonHotspotTransform = null;
        OnButtonHotspotExit.Raise();
    }

    public void OnButtonDrag()
    {
        // Only the button whose drag started here and that is selected (outline shown) writes back
        // its rotation.
        if (StaticData.currentButtonHotspotTransform == transform && outline.activeSelf)
        {
            OnButtonHotspotDrag.Raise();
            var x = transform.localEulerAngles.x;
            var y = transform.localEulerAngles.y;
            // Euler angles come back from 0 to 360 and are mapped to -180..180, so 350 becomes -10
            // and 90 stays 90; z is always stored as 0.
            x = (x > 180) ? x - 360 : x;
            y = (y > 180) ? y - 360 : y;
            Vector3 rotation = new Vector3(x, y, 0);
            hotspotObj.SetFieldRotation(rotation);
        }
    }
}
