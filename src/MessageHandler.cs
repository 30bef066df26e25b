/*
 * Shows a message box through a static Instance and sizes it to a whole number of text rows. When
 * Close hides it, the optional callback given to ActivePanel runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageHandler : PanelObject
{
    event System.Action CloseEvent;

    [SerializeField] Text messageText;
    [SerializeField] RectTransform messageRect;
    float DefaultRectHeigth;
    float TextRowHeigth;

    public static MessageHandler Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(this);
        // This is read before ActivePanel first resizes the rect, so it stays the one-row height.
        DefaultRectHeigth = messageRect.sizeDelta.y;
        TextRowHeigth = GetMessageRectHeight("");
        overlay.SetActive(false);
    }

    public void ActivePanel(string message, System.Action onClose = null)
    {
        // Rows are the measured height divided by the height of one empty-string row, rounded: 58
        // over 20 gives 3, so the box becomes three default heights tall.
        var rows = Mathf.RoundToInt(GetMessageRectHeight(message) / TextRowHeigth);
        overlay.SetActive(true);
        CloseEvent = onClose;

        messageText.text = message;

        messageRect.sizeDelta = new Vector2(messageRect.sizeDelta.x, DefaultRectHeigth * rows);
    }

    float GetMessageRectHeight(string s)
    {
        TextGenerator textGen = new TextGenerator();
        Vector2 sizeData = new Vector2(messageText.rectTransform.rect.size.x, messageText.rectTransform.rect.size.y);
        TextGenerationSettings nAlertTextGenerationSetting = messageText.GetGenerationSettings(sizeData);

        return Mathf.Floor(textGen.GetPreferredHeight(s, nAlertTextGenerationSetting));
    }

    public void Close()
    {
        overlay.SetActive(false);
        if (CloseEvent != null) CloseEvent();
    }
}
