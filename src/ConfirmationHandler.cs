/*
 * Shows a yes/no confirmation panel as a singleton, keeping the caller's two callbacks and running
 * the chosen one after hiding the overlay. The message box grows with the number of text rows the
 * message needs, which is measured with a TextGenerator using the message Text's own settings.
 * Awake records the box's default height and the height of one row before it hides the overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfirmationHandler : PanelObject
{

    

    event System.Action YesEvent;
    event System.Action NoEvent;

    [SerializeField] Text yesText, noText, messageText;
    [SerializeField] RectTransform messageRect;
    float DefaultRectHeigth;
    float TextRowHeigth;

    public static ConfirmationHandler Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(this);
        DefaultRectHeigth = messageRect.sizeDelta.y;
        // The preferred height of empty text gives the height of a single row, which ActivePanel
        // uses as its divisor.
        TextRowHeigth = GetMessageRectHeight("");
        overlay.SetActive(false);
    }

   
  

    public void ActivePanel(string message, System.Action yes = null, System.Action no = null, bool confirmButtonColor = true)
    {
        // Example: if one row measures 20 and the message measures 61, then 61/20 = 3.05 rounds to
        // 3 rows, and the box becomes three times its default height.
        var rows=Mathf.RoundToInt(GetMessageRectHeight(message) / TextRowHeigth);
        overlay.SetActive(true);
        // When this is false, the labels and callbacks trade buttons, so the button that normally
        // says "No" says "Yes" and still calls yes.
        if (confirmButtonColor)
        {
            YesEvent = yes;
            NoEvent = no;
            yesText.text = "Yes";
            noText.text = "No";
        }
        else
        {
            YesEvent = no;
            NoEvent = yes;
            yesText.text = "No";
            noText.text = "Yes";
        }

        messageText.text = message;
      
       
         messageRect.sizeDelta = new Vector2(messageRect.sizeDelta.x, DefaultRectHeigth * (rows));
    }

   

    public float GetMessageRectHeight(string s)
    {
        TextGenerator textGen = new TextGenerator();
        Vector2 sizeData = new Vector2(messageText.rectTransform.rect.size.x, messageText.rectTransform.rect.size.y);
        TextGenerationSettings settings = messageText.GetGenerationSettings(sizeData);

        // Floored so that row counts divide cleanly.
        return Mathf.Floor(textGen.GetPreferredHeight(s, settings));
    }

    public void Yes()
    {
        overlay.SetActive(false);
        if (YesEvent != null) YesEvent();
    }

    public void No()
    {
        overlay.SetActive(false);
        if (NoEvent != null) NoEvent();
    }

    public bool IsOverlayActive()
    {
        return overlay.activeSelf;
    }
}
