/*
 * Shows a room-info card and resizes its canvas to fit the text. InitHandler turns the card by the
 * room's button rotation. It then calls UpdatePreview, which live edits also use, to fill the
 * title and body and call SetInfoRectSize. Each resize measures text with TextGenerator and starts
 * again from the default sizes cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using static VrData;

public class ConfigRoomInfo : MonoBehaviour
{
    public GameObject canvasInfo;

    [SerializeField]
    private Transform cameraPreview;

    public Text textTitle;

    public Text textInfo;

    private RoomInfo currentInfoData;

    private RectTransform canvasInfoRect;
    private RectTransform textInfoRect;
    private RectTransform textTitleRect;
    private Vector2 canvasDefaultRectSize;
    private float defaultTitleWidth;

    private float defaultContentRectHeigth;

    void Awake()
    {
        canvasInfoRect = canvasInfo.GetComponent<RectTransform>();
        textInfoRect = textInfo.GetComponent<RectTransform>();
        textTitleRect = textTitle.GetComponent<RectTransform>();

        canvasDefaultRectSize = canvasInfoRect.sizeDelta;
        defaultTitleWidth = canvasInfoRect.sizeDelta.x;

        defaultContentRectHeigth = textInfoRect.sizeDelta.y;
    }

    public void InitHandler(RoomInfo roomInfo)
    {
        currentInfoData = roomInfo;

        transform.localRotation = Quaternion.Euler(currentInfoData.buttonRotation);

        // Keeps the preview camera facing the same way as the card.
        cameraPreview.rotation = transform.rotation;

        UpdatePreview(currentInfoData);
    }

    public void UpdatePreview(RoomInfo roomInfo)
    {
        textTitle.text = roomInfo.title;
        textInfo.text = roomInfo.info;

        SetInfoRectSize(roomInfo.info);
    }

    private void SetInfoRectSize(string info)
    {
        // Reset first so each resize starts from the defaults rather than from the previous text's
        // size.
        canvasInfoRect.sizeDelta = canvasDefaultRectSize;

        if (string.IsNullOrEmpty(info))
        {
            // With no body text the card becomes a title-only strip 60 high. A 300-wide title
            // gives a width of 380, and a title 520 or wider uses the default width.
            float sizeX = 0.0f;
            float titleWidth = GetMessageRectWidth(textTitle);
            // 520 is max size before text was cut off
            if (titleWidth < 520)
            {
                // 80 is padding inside title
                sizeX = titleWidth + 80;
            }
            else
            {
                sizeX = defaultTitleWidth;
            }
            canvasInfoRect.sizeDelta = new Vector2(sizeX, 60);
            return;
        }

        float height = GetMessageRectHeight(textInfo);

        // The height measured for an empty string serves as one line's height. For example, 95
        // over 32 rounds to 3 lines, so the body gets three times its default height.
        float line = GetMessageRectHeight(textInfo, "");

        int lineCount = Mathf.RoundToInt(height / line);

        textInfoRect.sizeDelta = new Vector2(textInfoRect.sizeDelta.x, defaultContentRectHeigth * lineCount);

        // The canvas height is the body height plus 80, capped at 380 once the body passes 300. A
        // 120-high body gives 200.
        if (textInfoRect.sizeDelta.y > 300)
        {
            canvasInfoRect.sizeDelta = new Vector2(canvasInfoRect.sizeDelta.x, 380);
        }
        else
        {
            canvasInfoRect.sizeDelta = new Vector2(canvasInfoRect.sizeDelta.x, textInfoRect.sizeDelta.y + 80);
        }
    }

    /// <summary>
    /// Both measuring helpers use the Text's own generation settings and current rect size, floored
    /// to whole units. A null string measures the Text's current content.
    /// </summary>
    private float GetMessageRectHeight(Text text, string s = null)
    {
        if (s == null)
        {
            s = text.text;
        }

        RectTransform rectTransform = text.GetComponent<RectTransform>();
        TextGenerator textGenerator = new TextGenerator();
        Vector2 textArea = new Vector2(rectTransform.rect.size.x, rectTransform.rect.size.y);
        TextGenerationSettings settings = text.GetGenerationSettings(textArea);
        return Mathf.Floor(textGenerator.GetPreferredHeight(s, settings));
    }

    private float GetMessageRectWidth(Text text, string s = null)
    {
        if (s == null)
        {
            s = text.text;
        }

        RectTransform rectTransform = text.GetComponent<RectTransform>();
        TextGenerator textGenerator = new TextGenerator();
        Vector2 textArea = new Vector2(rectTransform.rect.size.x, rectTransform.rect.size.y);
        TextGenerationSettings settings = text.GetGenerationSettings(textArea);
        return Mathf.Floor(textGenerator.GetPreferredWidth(s, settings));
    }
}
