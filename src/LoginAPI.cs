/*
 * Posts a login form to the server's auth login endpoint inside a coroutine, showing the process
 * notification panel while the request runs. The callback receives the response body in both
 * cases, along with a flag that is false on a network or HTTP error. The panel is closed only
 * after the callback returns.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class LoginAPI : MonoBehaviour
{
    public void Login(WWWForm formData, Action<string, bool> eventDone)
    {
        StartCoroutine(LoginCoroutine(formData, eventDone));
    }

    IEnumerator LoginCoroutine(WWWForm form, Action<string, bool> eventDone = null)
    {
        var processNotifHandler = ProcessNotifHandler.Instance;
        processNotifHandler.ActivePanel("Login");

        bool isSuccess = false;
        var url = StaticUrl.serverUrl + "/api/v1/auth/login";

        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Post(url, form))
        {
            print(url);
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

            // Runs while the request is still undisposed, so the callback reads the finished
            // response before the panel closes.
            if (eventDone != null) eventDone(responseText, isSuccess);
        }
        processNotifHandler.Done();
    }
}
