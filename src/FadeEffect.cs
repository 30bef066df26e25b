/*
 * Singleton that fades a full-screen black RawImage by lerping its alpha inside coroutines. The
 * fading flag stays raised while a fade runs. doneEvent fires while the screen is fully black:
 * between the halves of FadeInAndOut, at the start of FadeOut and at the end of FadeIn. Awake
 * starts the image opaque, so the view stays covered until a fade out runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FadeEffect : MonoBehaviour
{
    public bool fading;

    public UnityEvent doneEvent;
    public RawImage rawImage;

    public static FadeEffect Instance;
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

        rawImage.color = new Color(0, 0, 0, 1);
    }


    public IEnumerator FadeInAndOut()
    {
        fading = true;
        //Fade in
        yield return StartCoroutine(PlayFx(0, 1, 0.5f));

        doneEvent.Invoke();
        //Fade out
        yield return StartCoroutine(PlayFx(1, 0, 0.5f));
        fading = false;
    }

    public IEnumerator FadeOut()
    {
        fading = true;
        doneEvent.Invoke();
        //Fade out
        yield return StartCoroutine(PlayFx(1, 0, 1f));
        fading = false;
    }

    public IEnumerator FadeIn()
    {
        //Fade in
        fading = true;
        yield return StartCoroutine(PlayFx(0, 1, 1f));

        doneEvent.Invoke();
         fading = false;
    }

    IEnumerator PlayFx(float startAlpha, float endAlpha, float time)
    {
        float elapsedTime = 0.0f;
        Color startColor = new Color(0, 0, 0, startAlpha);
        Color endColor = new Color(0, 0, 0, endAlpha);
        // Elapsed time can overshoot the duration by up to one frame. The assignment after the
        // loop snaps the color to the exact end value.
        while (elapsedTime <= time)
        {
            rawImage.color = Color.Lerp(startColor, endColor, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        rawImage.color = endColor;
    }
}
