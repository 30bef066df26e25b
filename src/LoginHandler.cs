/*
 * Drives the sign-in panel. When opened it resets the fields from the saved session, and as the
 * user types it strips any character that is not a letter or digit. On Login it checks that both
 * fields are filled and posts a form through loginAPI. The response comes back to LoginReturnAPI,
 * which on success stores the user data, the remember choice and the username in SessionHandler,
 * saves them and loads the main scene. On failure it shows a red toast. InitHandler should run
 * each time the panel opens so that the password starts masked and the fields start clean.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginHandler : PanelObject
{
    /// <summary>
    /// Set by the first instance to wake. Later copies remove only their own component, because
    /// Destroy(this) leaves the GameObject in place.
    /// </summary>
    public static LoginHandler Instance { get; private set; }

    [SerializeField] InputField inputUsername;
    [SerializeField] InputField inputPassword;

    [SerializeField] Text textNotifUsername;
    [SerializeField] Text textNotifPassword;

    [SerializeField] Image toggleVisiblePass;
    [SerializeField] Sprite visiblePassOn;
    [SerializeField] Sprite visiblePassOff;

    [SerializeField] Toggle toggleRemember;

    [SerializeField] LoginAPI loginAPI;

    /// <summary>
    /// Tracks whether the password is shown as plain text. InitHandler resets it to false and
    /// OnToggleVisible flips it.
    /// </summary>
    bool isPassVisible;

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
    }

    public void InitHandler()
    {
        isPassVisible = false;
        SetToggleVisible(isPassVisible);
        SetOverlayToPanelHandler();
        ClearAllField();
    }

    void ClearAllField()
    {
        // The password is always cleared. The username is kept only when the saved session asked
        // to be remembered, and then it is prefilled with the last name used to sign in.
        inputPassword.text = "";

        bool rememberMe = SessionHandler.Instance.RememberMe;

        toggleRemember.isOn = rememberMe;
        if (rememberMe)
        {
            inputUsername.text = SessionHandler.Instance.UserLastLogin;
        }
        else
        {
            inputUsername.text = "";
        }

        textNotifUsername.text = "";
        textNotifPassword.text = "";
    }

    public void OnToggleVisible()
    {
        isPassVisible = !isPassVisible;
        SetToggleVisible(isPassVisible);
    }

    void SetToggleVisible(bool isTrue)
    {
        if (isTrue)
        {
            inputPassword.contentType = InputField.ContentType.Standard;
            toggleVisiblePass.sprite = visiblePassOn;
        }
        else
        {
            inputPassword.contentType = InputField.ContentType.Password;
            toggleVisiblePass.sprite = visiblePassOff;
        }
        // Redraws the field so the switch between masked and plain text shows at once, not on the
        // next edit.
        inputPassword.ForceLabelUpdate();
    }

    public void Login()
    {
        // Both fields are checked before returning, so each notice is set or cleared by the same
        // press.
        bool canLogin = true;

        if (inputUsername.text.Length == 0)
        {
            textNotifUsername.text = "Please insert your Username";
            canLogin = false;
        }
        else
        {
            textNotifUsername.text = "";
        }

        if(inputPassword.text.Length == 0)
        {
            textNotifPassword.text = "Please insert your Password";
            canLogin = false;
        }
        else
        {
            textNotifPassword.text = "";
        }

        if (!canLogin)
            return;

        // Hides any toast left over from an earlier failed attempt before the new request goes
        // out.
        ToastMessageHandler.Instance.DeactiveToastMessage();

        WWWForm formData = new WWWForm();
        formData.AddField("username", inputUsername.text);
        formData.AddField("password", inputPassword.text);
        formData.AddField("device", "android");

        // The result arrives in LoginReturnAPI as raw response text plus a success flag.
        loginAPI.Login(formData, LoginReturnAPI);
    }

    public void LoginReturnAPI(string rawData, bool isSuccess)
    {
        if (isSuccess)
        {
            UserData userData = JsonUtility.FromJson<UserData>(rawData);

            SessionHandler.Instance.CurrentUserData = userData;
            // The remember choice and the username are read from the panel when the response
            // arrives, then written to storage before the scene changes.
            SessionHandler.Instance.RememberMe = toggleRemember.isOn;
            SessionHandler.Instance.UserLastLogin = inputUsername.text;
            SessionHandler.Instance.WriteSettingData();

            StartManager.Instance.LoadMainScene();
        }
        else
        {
            // Empty response text means no usable reply, so a generic connection message is shown.
            // Otherwise the text is read as a Message and its message is shown.
            if (string.IsNullOrEmpty(rawData))
            {
                Message msg = JsonUtility.FromJson<Message>(rawData);
                ToastMessageHandler.Instance.ActiveToastMessage("Connection failed", false);
            }
            else
            {
                Message msg = JsonUtility.FromJson<Message>(rawData);
                ToastMessageHandler.Instance.ActiveToastMessage(msg, false);
            }
        }
    }

    public void OnValueChangeUsername()
    {
        CheckDigitLetterCharacter(inputUsername);
    }

    public void OnValueChangePassword()
    {
        CheckDigitLetterCharacter(inputPassword);
    }

    void CheckDigitLetterCharacter(InputField inputField)
    {
        // Only the last character is examined, so typing one character at a time keeps the field
        // to letters and digits. char.IsLetter also accepts non-Latin letters.
        if (inputField.text.Length > 0)
        {
            char newCharacter = inputField.text[inputField.text.Length - 1];

            if (char.IsDigit(newCharacter) || char.IsLetter(newCharacter))
            {
                return;
            }

            CullLastChar(inputField);
        }
    }

    void CullLastChar(InputField inputField)
    {
        // Drops exactly one trailing character. Callers reach it only when the text is not empty.
        inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);
    }

    private bool IsValidEmail(string email)
    {
        try
        {
            var addr = new System.Net.Mail.MailAddress(email);
            return addr.Address == email;
        }
        catch
        {
            return false;
        }
    }
}
