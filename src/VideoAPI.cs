/*
 * Singleton that sends a video slide's URL to a video service with GET. It hands the same slide,
 * the response text and a success flag to the caller's callback. It does not open the process
 * notification panel itself, but it closes that panel with Done after the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class VideoAPI : MonoBehaviour
{
    public static VideoAPI Instance { get; private set; }
    public string videoApiUrl = "http://203.0.113.10";
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

    }



    public void GetVideoId(VrData.VideoSlide videoSlide, Action<VrData.VideoSlide, string, bool> eventDone)
    {
        StartCoroutine(GetVideoIdCoroutine(videoSlide, eventDone));
    }

    IEnumerator GetVideoIdCoroutine(VrData.VideoSlide videoSlide, Action<VrData.VideoSlide, string, bool> eventDone = null)
    {
        bool isSuccess = false;
        // The slide's URL is appended to the query string exactly as given.
        var url = videoApiUrl + "/v1/video/?url=" + videoSlide.videoURL;

        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            yield return webRequest.SendWebRequest();
            string responseText = webRequest.downloadHandler.text;


            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                isSuccess = false;
                Debug.Log(webRequest.downloadHandler.text);
                Debug.Log(webRequest.error);
            }
            else
            {
                isSuccess = true;
            }

            // The slide is passed back so the callback can match the response to the slide that
            // asked for it.
            if (eventDone != null) eventDone(videoSlide, responseText, isSuccess);
        }
        ProcessNotifHandler.Instance.Done();
    }
}
