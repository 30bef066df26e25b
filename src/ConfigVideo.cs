/*
 * Previews a video slide popup: its title, each slide's caption, next/previous buttons and video
 * playback. SelectSlide shows one slide and calls UpdateVideoUrl, which resets the player and asks
 * VideoAPI to resolve the slide. GetVideoDone passes the returned url to PlayVideo, whose
 * coroutine prepares and shows the video. All these steps share currentVideoData and currentIndex,
 * so InitHandler or UpdatePreview must set the data before any slide is selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static VrData;

public class ConfigVideo : MonoBehaviour
{
    [SerializeField]
    private GameEvent OnVideoPrepareInit;
    [SerializeField]
    private GameEvent OnVideoPrepareDone;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text caption;
    [SerializeField]
    private Text message;
    [SerializeField]
    private GameObject buttonNext;
    [SerializeField]
    private GameObject buttonPrev;

    public GameObject canvasVideo;

    [SerializeField]
    private Transform cameraPreview;

    [SerializeField]
    private VideoPlayer videoPlayer;

    [SerializeField]
    private RawImage rawImage;

    [SerializeField]
    private AspectRatioFitter aspectRatio;

    [SerializeField]
    private TextVerticalFitter textVerticalFitter;

    private VideoSlidePopup currentVideoData;
    private int currentIndex;

    private void Awake()
    {
        // A player error stops the waiting coroutine and shows a failure message.
        videoPlayer.errorReceived += OnVideoError;
    }

    public void InitHandler(VideoSlidePopup videoData)
    {
        currentVideoData = videoData;

        transform.localRotation = Quaternion.Euler(videoData.iconRotation);

        if (cameraPreview != null)
        {
            cameraPreview.rotation = transform.rotation;
        }

        // Only resets the index and title; the slide itself appears on a later SelectSlide or
        // UpdatePreview.
        currentIndex = 0;

        UpdateTitle(currentVideoData.content.title);
    }

    public void UpdatePreview(VideoSlidePopup videoData)
    {
        currentVideoData = videoData;

        UpdateTitle(currentVideoData.content.title);

        SelectSlide(currentIndex);
    }

    public void SelectSlide(int index)
    {
        currentIndex = index;

        UpdateButtonNextPrev();

        UpdateCaption(currentVideoData.content.slides[currentIndex].description);

        UpdateVideoUrl();

        textVerticalFitter.SetText(currentVideoData.content.slides[currentIndex].description);
    }

    public void UpdateTitle(string content)
    {
        title.text = content;
    }

    public void UpdateCaption(string content)
    {
        caption.text = content;
    }

    public void UpdateVideoUrl()
    {
        // Hides the image and stops any prepare coroutine and playback before loading, so the
        // previous slide's video does not linger.
        OnVideoPrepareInit.Raise();

        string videoUrl = currentVideoData.content.slides[currentIndex].videoURL;

        rawImage.color = new Color(0, 0, 0, 0);

        StopAllCoroutines();

        videoPlayer.Stop();

        // Checking if the URL field is empty
        if (string.IsNullOrEmpty(videoUrl))
        {
            message.text = "Url is empty...";
            return;
        }

        message.text = "Loading video...";

        VideoAPI.Instance.GetVideoId(currentVideoData.content.slides[currentIndex], GetVideoDone);
    }

    public void GetVideoDone(VideoSlide videoSlide, string result, bool isSuccess)
    {
        // Ignores replies for a slide that is no longer shown, or whose URL changed while the
        // request was pending.
        if (currentVideoData.content.slides[currentIndex].videoURL != videoSlide.videoURL)
        {
            return;
        }

        if (isSuccess)
        {
            VideoId videoId = JsonUtility.FromJson<VideoId>(result);

            PlayVideo(videoId.url);
        }
        else
        {
            message.text = "Cannot load video";
        }
    }

    public void PlayVideo(string id)
    {
        videoPlayer.url = id;
        // A coroutine cannot start on an inactive object; the url stays set on the player.
        if (!gameObject.activeSelf)
            return;
        StartCoroutine(PlayVideoCoroutine());
    }

    public IEnumerator PlayVideoCoroutine()
    {
        // Clears the target texture so a stale frame from the last video is not drawn while the
        // new one prepares.
        ClearOutRenderTexture(videoPlayer.targetTexture);

        //Prepare Video To Load
        videoPlayer.Prepare();

        //Wail Until Video Is Prepared
        while (!videoPlayer.isPrepared) yield return new WaitForEndOfFrame();

        message.text = "";
        //Assing the Texture from Video to Material texture
        rawImage.color = Color.white;
        rawImage.texture = videoPlayer.texture;

        // Fits the image to the video's shape; for example, 1920 by 1080 gives about 1.78.
        aspectRatio.aspectRatio = (float)videoPlayer.texture.width / videoPlayer.texture.height;

        //Play Video
        videoPlayer.Play();

        OnVideoPrepareDone.Raise();
    }

    private void OnVideoError(VideoPlayer source, string error)
    {
        // Stops the preparation loop so a failed video is not waited on.
        StopAllCoroutines();
        message.text = "Cannot load video";
    }

    private void ClearOutRenderTexture(RenderTexture renderTexture)
    {
        // Restores whichever render texture was active, so only the target texture is cleared.
        RenderTexture rt = RenderTexture.active;
        RenderTexture.active = renderTexture;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = rt;
    }

    public void UpdateButtonNextPrev()
    {
        buttonNext.SetActive(false);
        buttonPrev.SetActive(false);

        int numberOfSlide = currentVideoData.content.slides.Count;

        // A single slide shows neither button. The first slide shows only Next and the last only
        // Previous. A middle slide, such as index 1 of 3, shows both.
        if (numberOfSlide == 1)
        {
            return;
        }

        if (currentIndex == 0)
        {
            buttonNext.SetActive(true);
        }
        else if (currentIndex == numberOfSlide - 1)
        {
            buttonPrev.SetActive(true);
        }
        else
        {
            buttonNext.SetActive(true);
            buttonPrev.SetActive(true);
        }
    }

    public void OnNextButton()
    {
        int numberOfSlide = currentVideoData.content.slides.Count;
        int nextIndex = currentIndex + 1;
        if (nextIndex >= numberOfSlide)
        {
            return;
        }

        SelectSlide(nextIndex);
    }

    public void OnPreviousButton()
    {
        int prevIndex = currentIndex - 1;
        if (prevIndex < 0)
        {
            return;
        }

        SelectSlide(prevIndex);
    }

    public void StopVideo()
    {
        videoPlayer.Stop();
    }

    private void OnDisable()
    {
        // Playback stops whenever the preview is hidden.
        videoPlayer.Stop();
    }
}
