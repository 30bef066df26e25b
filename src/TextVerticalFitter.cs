/*
 * Sets the Text's content, then sets its rect height to the floored preferred height that Unity's
 * TextGenerator computes for that content at the rect's current size, keeping the width.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextVerticalFitter : MonoBehaviour
{
    [SerializeField] private Text text = null;

    public void SetText(string content)
    {
        text.text = content;

        RectTransform rectTransform = text.rectTransform;
        TextGenerator textGenerator = new TextGenerator();
        Vector2 textArea = new Vector2(rectTransform.rect.size.x, rectTransform.rect.size.y);
        TextGenerationSettings settings = text.GetGenerationSettings(textArea);
        float height = Mathf.Floor(textGenerator.GetPreferredHeight(content, settings));

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}
