/*
 * Shows a room on the 360 sphere. SetSphere records the room, turns the pivot to the room's stored
 * yaw and puts its media on the sphere. Files ending in .mp4 go to VrVideoHandler while the sphere
 * keeps the default texture. Other files are read from the image folder and decoded into a new
 * texture by a coroutine that runs behind a progress panel. Any playing video is stopped first,
 * and SetDefault or an empty room list returns the sphere to the default texture.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class SphereEditModeHandler : MonoBehaviour
{
    public static SphereEditModeHandler Instance { get; private set; }

    public Renderer sphereRend;
    public Transform spherePivot;

    public Texture defaultTex;

    VrData.RoomComponent currentRoomComponent;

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

    public void InitHandler()
    {
        if (SessionHandler.Instance.VrDataRoomList.Count <= 0)
        {
            VrVideoHandler.Instance.StopVid();
            sphereRend.material.mainTexture = defaultTex;
        }
    }

    public void SetSphere(VrData.RoomComponent roomComponent)
    {
        // Stored first because both of the following calls read it.
        currentRoomComponent = roomComponent;

        SetRoomRotation();
        SetSphereTexture();
    }

    public void SetRoomRotation()
    {
        // Only the yaw of the stored rotation is applied; pitch and roll stay at zero.
        spherePivot.transform.localRotation = Quaternion.Euler(
            0,
            currentRoomComponent.roomRotation.y,
            0
        );
    }
    public void SetSphereTexture()
    {
        VrVideoHandler.Instance.StopVid();
        // The extension check ignores case, so .MP4 is also treated as video.
        if (Path.GetExtension(currentRoomComponent.roomTexture).ToLower() == ".mp4")
        {
            sphereRend.material.mainTexture = defaultTex;

            string path360 = Path.Combine(StaticUrl.imageFolderPath, currentRoomComponent.roomTexture);

            VrVideoHandler.Instance.PlayVid(path360);
            return;
        }

        StartCoroutine(Load360Texture());
    }

    IEnumerator Load360Texture()
    {
        ProcessNotifHandler.Instance.ActivePanel("Load scene " + currentRoomComponent.roomName);
        // Gives the progress panel a frame to draw before the blocking file read and decode.
        yield return new WaitForEndOfFrame();

        string path360 = Path.Combine(StaticUrl.imageFolderPath, currentRoomComponent.roomTexture);

        Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);

        byte[] fileData;
        try
        {
            fileData = File.ReadAllBytes(path360);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.Message);
            sphereRend.material.mainTexture = defaultTex;
            ProcessNotifHandler.Instance.Done();
            yield break;
        }
        tex.LoadImage(fileData);
        yield return tex;

        // Dropping the material's reference before UnloadUnusedAssets lets the previous sphere
        // texture be freed, since nothing references it any more.
        sphereRend.material.mainTexture = null;

        Resources.UnloadUnusedAssets();

        sphereRend.material.mainTexture = tex;

        ProcessNotifHandler.Instance.Done();
    }

    public void SetDefault()
    {
        sphereRend.material.mainTexture = defaultTex;
        spherePivot.transform.localRotation = Quaternion.identity;
    }
}
