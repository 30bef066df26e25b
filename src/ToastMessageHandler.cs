/*
 * Shows one toast panel at a time. Depending on the overload it shows a success or failure icon
 * and panel colour, no icon, or an auto-hide timer. Each show call first stops running coroutines,
 * so a pending timer from an earlier timed toast cannot hide the new message. The message box
 * width is set from the text's preferred width, measured with the message Text's own settings.
 * Awake caches the panel's Image and starts the panel hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToastMessageHandler : MonoBehaviour
{
    public static ToastMessageHandler Instance { get; private set; }

    [SerializeField] GameObject panel;
    [SerializeField] GameObject icon;

    [SerializeField] Canvas canvas;
    [SerializeField] Text messageText;
    Image imagePanel;
    [SerializeField] Image imageIcon;

    [SerializeField] Sprite spriteCorrect;
    [SerializeField] Sprite spriteFalse;

    [SerializeField] Color colorCorrect;
    [SerializeField] Color colorFalse;

    [SerializeField] RectTransform messageRect;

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

        // The panel object must carry an Image; its colour marks success or failure.
        imagePanel = panel.GetComponent<Image>();
        panel.SetActive(false);
    }

    public void ActiveToastMessage(string message, bool isTrue)
    {
        StopAllCoroutines();
        panel.SetActive(true);
        icon.SetActive(true);

        if (isTrue)
        {
            imageIcon.sprite = spriteCorrect;
            imagePanel.color = colorCorrect;
        }
        else
        {
            imageIcon.sprite = spriteFalse;
            imagePanel.color = colorFalse;
        }

        messageText.text = message;

        // The preferred width is in screen pixels, so it is divided by the canvas scale: 300
        // pixels at scale 2 gives a width of 150.
        messageRect.sizeDelta = new Vector2(GetMessageRectWidth(message) / canvas.scaleFactor, messageRect.sizeDelta.y);
    }

    public void ActiveToastMessage(Message message, bool isTrue)
    {
        StopAllCoroutines();
        panel.SetActive(true);
        icon.SetActive(true);

        if (isTrue)
        {
            imageIcon.sprite = spriteCorrect;
            imagePanel.color = colorCorrect;
        }
        else
        {
            imageIcon.sprite = spriteFalse;
            imagePanel.color = colorFalse;
        }

        // Shows the text field of a server Message; the layout is the same as in the string
        // overload.
        messageText.text = message.message;

        messageRect.sizeDelta = new Vector2(GetMessageRectWidth(message.message) / canvas.scaleFactor, messageRect.sizeDelta.y);
    }


    public void ActiveToastMessage(string message)
    {
        StopAllCoroutines();
        panel.SetActive(true);
        // Plain toasts hide the icon and leave the panel colour as it was last set.
        icon.SetActive(false);

        messageText.text = message;

        messageRect.sizeDelta = new Vector2(GetMessageRectWidth(message) / canvas.scaleFactor, messageRect.sizeDelta.y);
    }

    public void ActiveToastMessageWithTime(string message, float time)
    {
        StopAllCoroutines();
        panel.SetActive(true);
        icon.SetActive(false);

        messageText.text = message;

        messageRect.sizeDelta = new Vector2(GetMessageRectWidth(message) / canvas.scaleFactor, messageRect.sizeDelta.y);

        // Only this overload hides itself. The others stay until DeactiveToastMessage is called or
        // the next toast stops the timer.
        StartCoroutine(ToastLiveTimeCo(time));
    }

    IEnumerator ToastLiveTimeCo(float time)
    {
        yield return new WaitForSeconds(time);
        DeactiveToastMessage();
    }

    public void DeactiveToastMessage()
    {
        panel.SetActive(false);
    }

    public float GetMessageRectWidth(string s)
    {
        TextGenerator textGenerator = new TextGenerator();
        // Measured within the Text's current rect so wrapping and font settings match what is
        // drawn. The result is floored to whole units.
        Vector2 vectorMax = new Vector2(messageText.rectTransform.rect.size.x, messageText.rectTransform.rect.size.y);

        TextGenerationSettings generationSettings = messageText.GetGenerationSettings(vectorMax);
        return Mathf.Floor(textGenerator.GetPreferredWidth(s, generationSettings));
    }
}
