/*
 * Represents one entry in the scene list. It holds a room, shows the room's name and a preview
 * image, and marks whether the room is first and whether it is a video. Image rooms use the
 * texture that VrDataHandler has cached for the file name; .mp4 rooms get a frame extracted by
 * FFMpegConverter into a temporary file, which is loaded and then deleted. Selecting routes
 * through SceneListHandler so that only one outline stays on, and then loads the room into the
 * edit sphere.
 */
using NReco.VideoConverter;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SceneThumbnail : MonoBehaviour
{
    [SerializeField] GameObject outline;
    [SerializeField] GameObject icon_Home;
    [SerializeField] GameObject icon_Vid;

    [SerializeField] Text text_Footer;

    [SerializeField] RawImage thumbnailRawImage;
    [SerializeField] AspectRatioFitter thumbnailRatio;

    [SerializeField] VrData.RoomComponent sceneRoomComponent;

    public void InitScenarioRoomObj(VrData.RoomComponent data)
    {
        // The home icon marks the room at index 0, checked when the thumbnail is initialised.
        icon_Home.SetActive(VrDataHandler.Instance.GetIndexByVRRoom(data) == 0);
        sceneRoomComponent = data;
        RefrestTextFooter();
        RefrestThumbnail();
        DeselectScenario();
    }

    IEnumerator GetVideoThumbnail()
    {
        // Every video thumbnail uses this same temp.jpg path, and the file is deleted once it is
        // loaded.
        string thumbnailUrl = Path.Combine(StaticUrl.imageFolderPath, "temp.jpg");
        string savedUrl = Path.Combine(StaticUrl.imageFolderPath, sceneRoomComponent.roomTexture);
        var ffMpeg = new FFMpegConverter();
        ffMpeg.GetVideoThumbnail(savedUrl, thumbnailUrl);
        // Polls once per frame until the extracted frame file appears.
        while (!File.Exists(thumbnailUrl))
        {
            yield return null;
        }

        Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        byte[] fileData = File.ReadAllBytes(thumbnailUrl);
        tex.LoadImage(fileData);
        yield return tex;
        thumbnailRawImage.texture = tex;
        thumbnailRatio.aspectRatio = tex.width / (float)tex.height;
        File.Delete(thumbnailUrl);
    }

    public void RefrestTextFooter()
    {
        text_Footer.text = sceneRoomComponent.roomName;
    }

    public void RefrestThumbnail()
    {
        // The extension check ignores case, so .MP4 also counts as video; every other extension is
        // treated as an image.
        if (Path.GetExtension(sceneRoomComponent.roomTexture).ToLower() == ".mp4")
        {
            icon_Vid.SetActive(true);
            StartCoroutine(GetVideoThumbnail());
        }
        else
        {
            icon_Vid.SetActive(false);
            var thumbnail = VrDataHandler.Instance.GetThumbnailByFileName(sceneRoomComponent.roomTexture);
            // With no cached texture, the image already on the pooled object stays in place.
            if (thumbnail != null)
            {
                thumbnailRawImage.texture = thumbnail;
                thumbnailRatio.aspectRatio = thumbnail.width / (float)thumbnail.height;
            }
        }
    }

    public void SelectScenario()
    {
        // SelectThumbnail deselects the previous thumbnail before this one's outline is turned on.
        SceneListHandler.Instance.SelectThumbnail(this);
        SphereEditModeHandler.Instance.SetSphere(sceneRoomComponent);
        outline.SetActive(true);
    }

    public void DeselectScenario()
    {
        outline.SetActive(false);
    }

    public VrData.RoomComponent GetVrRoom()
    {
        return sceneRoomComponent;
    }
}
