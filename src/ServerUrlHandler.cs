/*
 * Downloads a remote JSON file that lists production, staging and development base URLs. It picks
 * the URL that matches this component's urlType and publishes it as StaticUrl.serverUrl.
 * SetServerUrl is a coroutine: it has to be started with StartCoroutine and must finish before
 * anything builds server paths through StaticUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerUrlHandler : MonoBehaviour
{
    /// <summary>
    /// Field names must match the JSON keys, because JsonUtility fills fields by name.
    /// </summary>
    [Serializable]
    public class ServerUrlType
    {
        public ServerUrlData production;
        public ServerUrlData staging;
        public ServerUrlData development;
    }

    [Serializable]
    public class ServerUrlData
    {
        public string baseUrl;
    }

    public enum UrlType { dev, staging, prod }
    public UrlType urlType;
    public ServerUrlType serverUrlType;
    public string configUrl = "https://config.vrcreator.example/android-vr-app.json";

    public static ServerUrlHandler Instance { get; private set; }

    /// <summary>
    /// The first instance becomes Instance, and every later one destroys this component.
    /// </summary>
    private void Awake()
    {
        if (Instance == null) {
            Instance = this;
        }
        else {
            Destroy(this);
        }
    }

    public IEnumerator SetServerUrl()
    {
        string serverUrl = "";

        string url = configUrl;
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            yield return webRequest.SendWebRequest();

            // On failure serverUrlType keeps its earlier contents, such as values set in the
            // Inspector, and the switch below still reads them.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                string jsonString = webRequest.downloadHandler.text;
                serverUrlType = JsonUtility.FromJson<ServerUrlType>(jsonString);
            }
        }

        // The enum names differ from the field names: dev reads development and prod reads
        // production.
        switch (urlType)
        {
            case UrlType.dev:
                serverUrl = serverUrlType.development.baseUrl;
                break;
            case UrlType.prod:
                serverUrl = serverUrlType.production.baseUrl;
                break;
            case UrlType.staging:
                serverUrl = serverUrlType.staging.baseUrl;
                break;
            default:
                break;
        }

        StaticUrl.serverUrl = serverUrl;
    }

    /// <summary>
    /// Returns the enum name, which is one of dev, staging or prod.
    /// </summary>
    public string GetServerType()
    {
        return urlType.ToString();
    }
}
