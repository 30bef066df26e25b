/*
 * Shows one progress notice whose box grows to fit the message. The box's designed height counts
 * as one text row and is multiplied by the number of rows the message wraps to. Callers open the
 * notice with ActivePanel, close it with Done and can poll IsOverlayActive.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProcessNotifHandler : PanelObject
{
    public static ProcessNotifHandler Instance { get; private set; }

    [SerializeField]
    private Text messageText;

    [SerializeField]
    private RectTransform messageRect;

    private float DefaultRectHeigth;

    private float TextRowHeigth;

    private void Awake()
    {
        if (Instance == null) {
            Instance = this;
        }
        else {
            Destroy(this);
        }

        DefaultRectHeigth = messageRect.sizeDelta.y;
        // The preferred height of an empty string is the height of one text line, and it serves as
        // the row unit.
        TextRowHeigth = GetMessageRectHeight("");
        overlay.SetActive(false);
    }

    public void ActivePanel(string message)
    {
        // Example: one row measures 20 and the message needs 58, so 58/20 = 2.9 rounds to 3 and
        // the box becomes three times its default height.
        int rowCount = Mathf.RoundToInt(GetMessageRectHeight(message) / TextRowHeigth);
        overlay.SetActive(true);
        messageText.text = message;
        messageRect.sizeDelta = new Vector2(messageRect.sizeDelta.x, DefaultRectHeigth * rowCount);
    }

    public float GetMessageRectHeight(string s)
    {
        TextGenerator tg = new TextGenerator();
        // The measurement uses the text's current rect size, so the wrapping matches what the Text
        // component will show.
        Vector2 textArea = new Vector2(messageText.rectTransform.rect.size.x, messageText.rectTransform.rect.size.y);
        TextGenerationSettings settings = messageText.GetGenerationSettings(textArea);

        float result = tg.GetPreferredHeight(s, settings);
        // Both heights are floored, so a message measuring 40.3 against a row of 20.1 counts as
        // 40/20 = 2 rows.
        result = Mathf.Floor(result);
        return result;
    }

    public void Done()
    {
        overlay.SetActive(false);
    }

    public bool IsOverlayActive()
    {
        return overlay.activeSelf;
    }
}
