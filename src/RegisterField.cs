/*
 * Wraps one sign-up input together with its outline and notice text. When a check fails it turns
 * the outline red, shows the message and tells RegisterHandler that sign-up cannot go ahead.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterField : MonoBehaviour
{
    public InputField inputField;
    public Image outline;
    public Text textNotif;

    Color redColor;
    Color defaultColor;

    public void Clear()
    {
        // The colours are copied from RegisterHandler here, so Clear must run before ClearWarning
        // or CheckField can show the right colours.
        redColor = RegisterHandler.Instance.redColor;
        defaultColor = RegisterHandler.Instance.defaultColor;

        inputField.text = "";
        ClearWarning();
    }

    public void ClearWarning()
    {
        ToastMessageHandler.Instance.DeactiveToastMessage();
        outline.color = defaultColor;
        textNotif.text = "";
    }

    public void CheckField(bool isFalse, string message)
    {
        // A passing check leaves any earlier warning in place; only ClearWarning removes it.
        if (isFalse)
        {
            outline.color = redColor;
            textNotif.text = message;
            RegisterHandler.Instance.SetCanRegister(false);
        }
    }
}
