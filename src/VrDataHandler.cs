/*
 * Manages the list of VR rooms kept in SessionHandler and the image files and thumbnails behind
 * them. Room files are copied into the image folder under the first free numbered name. Thumbnails
 * up to 256 pixels on the long side are built from them and cached by file name, and replacing or
 * deleting a room's file updates both the file and the cache. Reordering or deleting rooms
 * rewrites every room button's target index so links keep pointing at the same rooms. Afterwards
 * the scenario names and SceneListHandler's thumbnail list are refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class VrDataHandler : MonoBehaviour
{
    public static VrDataHandler Instance { get; private set; }

    /// <summary>
    /// Room names in the same order as SessionHandler's room list, rebuilt by SetScenarioNameList.
    /// </summary>
    public List<string> scenarioNameList = new List<string>();

    [SerializeField] string lastSaveImagePath;
    /// <summary>
    /// One entry per cached thumbnail, looked up by file name only, so the first match wins.
    /// </summary>
    [SerializeField] List<TextureCached> textureCachedList;

    //Cache to avoid gc

    private Texture2D tex;

    /// <summary>
    /// A cache entry. Its thumbnail is a texture owned by this handler and destroyed when the entry
    /// is removed or replaced.
    /// </summary>
    [System.Serializable]
    public class TextureCached
    {
        public string fileName;
        public string path;
        public Texture2D thumbnail;
    }

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        tex = new Texture2D(4,4, TextureFormat.DXT1, false);
    }

    public void ResetAllData()
    {
        scenarioNameList.Clear();
        lastSaveImagePath = null;
        textureCachedList.Clear();
    }

    public void SetScenarioNameList()
    {
        scenarioNameList.Clear();
        for (int i = 0; i < SessionHandler.Instance.VrDataRoomList.Count; i++)
        {
            scenarioNameList.Add(SessionHandler.Instance.VrDataRoomList[i].roomName);
        }
    }

    public void AddNewScene(VrData.RoomComponent roomComponent)
    {
        SessionHandler.Instance.VrDataRoomList.Add(roomComponent);
        SessionHandler.Instance.WriteVrData();
    }

    public int GetIndexByVRRoom(VrData.RoomComponent roomComponent)
    {
        return SessionHandler.Instance.VrDataRoomList.IndexOf(roomComponent);
    }

    public void SetAsFirstScenario(int index)
    {
        // Swaps the chosen room with the first one rather than shifting the list, so the old first
        // room moves to this index.
        VrData.RoomComponent temp = SessionHandler.Instance.VrDataRoomList[index];
        SessionHandler.Instance.VrDataRoomList[index] = SessionHandler.Instance.VrDataRoomList[0];
        SessionHandler.Instance.VrDataRoomList[0] = temp;

        // Button targets are swapped before the name and thumbnail lists are rebuilt.
        RefreshAllRoomTargetWhenSetFirst(index);
        SetScenarioNameList();
        SceneListHandler.Instance.SpawnAllSpawnSceneThumbnail();

        MessageHandler.Instance.ActivePanel("Set as first scene success", null);
    }

    public void DeleteRoomComponentByIndex(int index)
    {
        // Must run before RemoveAt, because it reads the file name from the room at this index.
        DeleteImage(index);

        SessionHandler.Instance.VrDataRoomList.RemoveAt(index);

        RefreshAllRoomTargetWhenDelete(index);

        // Once the last room is gone, the scene panel is refreshed and the sphere returns to its
        // default look.
        if (SessionHandler.Instance.VrDataRoomList.Count == 0)
        {
            SceneComponentHandler.Instance.RefreshScenePanel();
            SphereEditModeHandler.Instance.SetDefault();
        }

        SetScenarioNameList();
        SceneListHandler.Instance.SpawnAllSpawnSceneThumbnail();
        SessionHandler.Instance.WriteVrData();
    }

    public void DeleteImage(int index)
    {
        string fileName = SessionHandler.Instance.VrDataRoomList[index].roomTexture;
        TextureCached textureCached = textureCachedList.Find(data => data.fileName == fileName);

        if (textureCached != null)
        {
            Destroy(textureCached.thumbnail);
            textureCachedList.Remove(textureCached);
        }

        // The file is deleted whether or not a thumbnail was cached.
        File.Delete(Path.Combine(StaticUrl.imageFolderPath, fileName));
    }
    
    public void RefreshAllRoomTargetWhenDelete(int index)
    {
        for (int i = 0; i < SessionHandler.Instance.VrDataRoomList.Count; i++)
        {
            for (int j = 0; j < SessionHandler.Instance.VrDataRoomList[i].roomButton.Count; j++)
            {
                VrData.RoomButton roomButton = SessionHandler.Instance.VrDataRoomList[i].roomButton[j];

                // For example, after deleting index 2, buttons aimed at 2 fall back to room 0,
                // buttons aimed at 3 or higher shift down by one, and buttons aimed at 0 or 1 stay
                // as they are.
                if(roomButton.roomTargetIndex == index)
                {
                    roomButton.roomTargetIndex = 0;
                }
                else if(roomButton.roomTargetIndex > index)
                {
                    roomButton.roomTargetIndex--;
                }
            }
        }
    }

    void RefreshAllRoomTargetWhenSetFirst(int index)
    {
        // Distinct stops a button shared by two rooms from being swapped twice and so back again.
        // With index 3, targets of 3 become 0 and targets of 0 become 3.
        foreach (VrData.RoomButton roomButton in SessionHandler.Instance.VrDataRoomList.SelectMany(room => room.roomButton).Distinct())
        {
            if (roomButton.roomTargetIndex == index)
            {
                roomButton.roomTargetIndex = 0;
            }
            else if (roomButton.roomTargetIndex == 0)
            {
                roomButton.roomTargetIndex = index;
            }
        }
    }

    public void CopyImageFile(string url)
    {
        // Overwrite is allowed, but the chosen name is one that did not exist when it was picked.
        File.Copy(url, GetAvailableImageName(url), true);
    }

    string GetAvailableImageName(string url)
    {
        int i = 1;

        string availableUrl = "";
        string ext = Path.GetExtension(url);

        // Counts up from 1 until no file with that number and extension exists. With 1.jpg and
        // 2.jpg present, a new .jpg becomes 3.jpg. The result is also kept as lastSaveImagePath.
        while(File.Exists(Path.Combine(StaticUrl.imageFolderPath, i.ToString() + ext)))
        {
            i++;
        }

        availableUrl = Path.Combine(StaticUrl.imageFolderPath, i.ToString() + ext);
        lastSaveImagePath = availableUrl;

        return availableUrl;
    }

    public string GetLastSaveImagePath()
    {
        return lastSaveImagePath;
    }

    public IEnumerator SetTextureCachedByPath(string path)
    {
        // Missing files and .mp4 videos get no thumbnail; the coroutine just ends.
        if (!File.Exists(path))
        {
            Debug.LogWarning("File path didn't exist : " + path);
            yield break;
        }

        if (Path.GetExtension(path).ToLower() == ".mp4")
        {
            Debug.Log("File is video : " + path);
            yield break;
        }

        TextureCached newTextureCached = new TextureCached();

        newTextureCached.path = path;
        newTextureCached.fileName = Path.GetFileName(path);

        tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);

        byte[] fileData = File.ReadAllBytes(path);
        tex.LoadImage(fileData);
        // Yielding the texture makes the coroutine wait one frame after decoding.
        yield return tex;

        Vector2 size = GetThumbnailSize(tex, 256);
        // Only the thumbnail is kept in the cache. The full-size texture's reference is dropped
        // before unused assets are unloaded.
        newTextureCached.thumbnail = Resize(tex, (int)size.x, (int)size.y);

        textureCachedList.Add(newTextureCached);

        tex = null;
        Resources.UnloadUnusedAssets();
    }

    Texture2D Resize(Texture2D texture2D, int targetX, int targetY)
    {
        // Scales on the GPU by drawing into a render texture of the target size and reading it
        // back into a new texture owned by the caller. The active render texture is then set back
        // to null and the temporary one destroyed.
        RenderTexture rt = new RenderTexture(targetX, targetY, 24);
        RenderTexture.active = rt;
        Graphics.Blit(texture2D, rt);
        Texture2D result = new Texture2D(targetX, targetY);
        result.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
        result.Apply();
        RenderTexture.active = null;
        Destroy(rt);

        return result;
    }

    public void ReplaceImageFile(string newFilePath)
    {
        FileInfo fileInfo = new FileInfo(newFilePath);
        // Files larger than 5,000,000 bytes are refused.
        if (fileInfo.Length > 5000000)
        {
            MessageHandler.Instance.ActivePanel("Max file size is 5MB", null);
            return;
        }

        // The new content keeps the room's existing file name, so the extension on disk does not
        // change.
        string fileName = SceneListHandler.Instance.GetCurrentVrRoom().roomTexture;
        string newExt = Path.GetExtension(Path.GetFileName(newFilePath)).ToLower();
        string currentExt = Path.GetExtension(fileName).ToLower();

        // Different extensions pass only when both are .jpg, .jpeg or .png. For example, .jpg to
        // .png is allowed, but .mp4 to .jpg is refused.
        if (currentExt != newExt)
        {
            if(!IsExtensionImg(currentExt) || !IsExtensionImg(newExt))
            {
                MessageHandler.Instance.ActivePanel("File format must be the same", null);
                return;
            }
        }

        TextureCached textureCached = textureCachedList.Find(data => data.fileName == fileName);

        // With no cache entry, for example for a video, the file is overwritten in the image
        // folder and the views refresh without a thumbnail being built.
        if (textureCached == null)
        {
            string fileNamePath = Path.Combine(StaticUrl.imageFolderPath, fileName);
            File.Delete(fileNamePath);
            File.Copy(newFilePath, fileNamePath, true);

            SphereEditModeHandler.Instance.SetSphereTexture();
            SceneComponentHandler.Instance.OnUpdateReplaceImage();
            return;
        }

        File.Delete(textureCached.path);
        File.Copy(newFilePath, textureCached.path, true);

        StartCoroutine(ReplaceTextureCachedByPath(textureCached));
    }

    IEnumerator ReplaceTextureCachedByPath(TextureCached textureCached)
    {
        tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);

        byte[] fileData = File.ReadAllBytes(textureCached.path);
        tex.LoadImage(fileData);
        yield return tex;

        // The old thumbnail is destroyed before the new one takes its place in the same entry.
        Destroy(textureCached.thumbnail);

        Vector2 size = GetThumbnailSize(tex, 256);
        textureCached.thumbnail = Resize(tex, (int)size.x, (int)size.y);

        SphereEditModeHandler.Instance.SetSphereTexture();
        SceneComponentHandler.Instance.OnUpdateReplaceImage();

        tex = null;
        Resources.UnloadUnusedAssets();
    }

    Vector2 GetThumbnailSize(Texture2D original, int maxPixels)
    {
        int originalWidth = original.width;
        int originalHeight = original.height;

        double ratio;
        // The longer side is scaled to maxPixels and the other side kept in proportion, then
        // truncated. With 4096 by 2048 and 256, the result is 256 by 128. Square images take the
        // height branch and give the same result.
        if (originalWidth > originalHeight)
        {
            ratio = (double)maxPixels / originalWidth;
        }
        else
        {
            ratio = (double)maxPixels / originalHeight;
        }
        Vector2 finalSize = new Vector2((int)(originalWidth * ratio), (int)(originalHeight * ratio));

        return finalSize;
    }

    public Texture2D GetThumbnailByFileName(string fileName)
    {
        // Throws when no entry has this file name, because Find then returns null.
        return textureCachedList.Find(data => data.fileName == fileName).thumbnail;
    }

    bool IsExtensionImg(string ext)
    {
        if (ext == ".jpg" || ext == ".jpeg" || ext == ".png")
        {
            return true;
        }

        return false;
    }
}
