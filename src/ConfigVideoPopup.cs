/*
 * Editor for a video slide popup hotspot. OpenConfigure copies the data into videoPopupsCache, and
 * every edit (title, captions, URLs, added or deleted slides) goes to that copy. The ConfigVideo
 * preview holds the same copy and reads from it. OnSave copies it back and updates the hotspot
 * title; closing without saving drops it. Numbered slide chips come from a pool, one per slide in
 * order, and call SelectSlide with their index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static VrData;

public class ConfigVideoPopup : MonoBehaviour
{
    public static ConfigVideoPopup Instance { private set; get; }

    [SerializeField]
    private InputField input_Title;

    [SerializeField]
    private InputField input_Caption;

    [SerializeField]
    private InputField input_VideoUrl;

    [SerializeField]
    private Button buttonSave;

    [SerializeField]
    private Image content_Edit;

    [SerializeField]
    private GameObject configureVideoPopup;

    [SerializeField]
    private ConfigVideo configureVideo;

    [Header("Slide Component")]
    [SerializeField]
    private Transform slideNumberContent;

    [SerializeField]
    private ObjectPool slideNumberPool;

    private VideoSlidePopup currentVideoPopups;
    private VideoSlidePopup videoPopupsCache;
    int currentIndex;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

        configureVideoPopup.SetActive(false);
        configureVideo.gameObject.SetActive(false);
    }

    public void CloseConfigure()
    {
        content_Edit.enabled = true;

        configureVideoPopup.SetActive(false);
        configureVideo.gameObject.SetActive(false);

        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenConfigure(VideoSlidePopup _currentVideoPopups)
    {
        content_Edit.enabled = false;

        currentVideoPopups = _currentVideoPopups;

        // InitHandler runs first because it builds the cache and chips that the preview and
        // SelectSlide read.
        InitHandler();

        configureVideo.InitHandler(videoPopupsCache);

        // Shown before the first slide is selected, since the preview starts playback only on an
        // active object.
        configureVideoPopup.SetActive(true);
        configureVideo.gameObject.SetActive(true);

        SelectSlide(currentIndex);

        BackHandler.Instance.AssignBackEvent(CloseConfigure);
    }

    private void InitHandler()
    {
        videoPopupsCache = new VideoSlidePopup();
        videoPopupsCache.CopyData(currentVideoPopups);

        currentIndex = 0;

        input_Title.text = videoPopupsCache.content.title;

        SpawnAllSlideNumber();
    }

    private void SelectSlide(int index)
    {
        SlideNumber[] slideNumber = slideNumberContent.GetComponentsInChildren<SlideNumber>();
        // Un-highlights the chip at the old index, if one exists, before moving to the new index.
        if (slideNumber.Length > currentIndex)
        {
            slideNumber[currentIndex].Deselect();
        }

        currentIndex = index;

        input_Caption.text = videoPopupsCache.content.slides[currentIndex].description;

        input_VideoUrl.text = videoPopupsCache.content.slides[currentIndex].videoURL;

        configureVideo.SelectSlide(currentIndex);

        slideNumber[currentIndex].Select();
    }

    public void OnTitleFieldEdit()
    {
        videoPopupsCache.content.title = input_Title.text;

        configureVideo.UpdateTitle(input_Title.text);
    }

    public void OnCaptionFieldEdit()
    {
        videoPopupsCache.content.slides[currentIndex].description = input_Caption.text;

        configureVideo.UpdateCaption(input_Caption.text);
    }

    public void OnVideoUrlFieldEdit()
    {
        string url = input_VideoUrl.text;
        string baseUrl = "";

        // Only URLs containing "watch?v=" or "youtu.be/" are accepted. Anything else shows a
        // message and the field reverts to the stored URL.
        if (url.Contains("watch?v="))
        {
            baseUrl = "watch?v=";
        }
        else if (url.Contains("youtu.be/"))
        {
            baseUrl = "youtu.be/";
        }
        else
        {
            MessageHandler.Instance.ActivePanel("Youtube URL is invalid");
            input_VideoUrl.text = videoPopupsCache.content.slides[currentIndex].videoURL;
            return;
        }

        videoPopupsCache.content.slides[currentIndex].videoURL = url;
        int index = url.IndexOf(baseUrl) + (baseUrl.Length);
        // The id is the text after the marker, up to the first '&', '?' or '#'. For example,
        // "watch?v=abc123&t=10" gives "abc123".
        string result = url.Substring(index).Split('&', '?', '#')[0];

        videoPopupsCache.content.slides[currentIndex].videoId = result;
        print(result);

        // The preview reads the new URL from the shared cache.
        configureVideo.UpdateVideoUrl();
    }

    public void OnSave()
    {
        currentVideoPopups.CopyData(videoPopupsCache);
        StaticData.currentHotspotObj.UpdateTitle(currentVideoPopups.content.title);
        CloseConfigure();
    }

    public void SetButtonSaveInteract(bool isActive)
    {
        buttonSave.interactable = isActive;
    }

    private void SpawnSlideNumber(int index)
    {
        Transform slideNumberObj = slideNumberPool.GetObjectFromPool().transform;
        slideNumberObj.SetParent(slideNumberContent);
        slideNumberObj.localScale = Vector3.one;
        slideNumberObj.localPosition = Vector3.zero;
        // Appended last so chip order matches slide index.
        slideNumberObj.SetAsLastSibling();

        SlideNumber slideNumber = slideNumberObj.GetComponent<SlideNumber>();
        slideNumber.InitObj(index, SelectSlide);
        slideNumber.Deselect();
    }

    public void SpawnAllSlideNumber()
    {
        // Old chips go back to the pool first, so a rebuild never leaves duplicates.
        ResetAllSlideNumber();

        for (int i = 0; i < videoPopupsCache.content.slides.Count; i++)
        {
            SpawnSlideNumber(i);
        }
    }

    private void ResetAllSlideNumber()
    {
        SlideNumber[] slideNumber = slideNumberContent.GetComponentsInChildren<SlideNumber>();
        for (int i = 0; i < slideNumber.Length; i++)
        {
            slideNumberPool.AddObjectToPool(slideNumber[i].gameObject);
        }
    }

    public void AddNewSlide()
    {
        VideoSlide videoSlide = new VideoSlide();
        videoPopupsCache.content.slides.Add(videoSlide);

        int index = videoPopupsCache.content.slides.Count - 1;

        SpawnSlideNumber(index);
        SelectSlide(index);
    }

    public void DeleteCurrentSlide()
    {
        // At least one slide always remains. The chips are rebuilt because later indices shift.
        // Selection moves to the previous slide, or stays at 0; deleting index 2 of 3 selects 1.
        if (videoPopupsCache.content.slides.Count > 1)
        {
            videoPopupsCache.content.slides.RemoveAt(currentIndex);

            SpawnAllSlideNumber();
            SelectSlide(currentIndex == 0 ? currentIndex : currentIndex - 1);
        }
    }
}
