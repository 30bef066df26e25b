/*
 * Runs the sign-up panel. It clears its four RegisterField entries, strips characters that are not
 * letters or digits as they are typed, validates the fields on Register and posts a form through
 * registerAPI. Each failing check marks its field and turns canRegister off through
 * SetCanRegister, so the form is sent only when every check passes. RegisterReturnAPI shows a
 * message panel that leads back to sign-in on success, or a red toast on failure, and then sets
 * the flag back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterHandler : PanelObject
{
    public static RegisterHandler Instance { get; private set; }

    [SerializeField] RegisterField inputUsername;
    [SerializeField] RegisterField inputEmail;
    [SerializeField] RegisterField inputPassword;
    [SerializeField] RegisterField inputConfirmPassword;

    [SerializeField] Toggle toggleAgree;

    [SerializeField] RegisterAPI registerAPI;

    bool canRegister;

    /// <summary>
    /// Colours read by each RegisterField in its Clear call.
    /// </summary>
    public Color redColor;
    public Color defaultColor;

    private void Awake()
    {
        if (Instance == null)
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
        // The flag starts true, so the first Register press is judged only by the field checks.
        SetCanRegister(true);
        ClearAllField();
        SetOverlayToPanelHandler();
    }

    public void Register()
    {
        ToastMessageHandler.Instance.DeactiveToastMessage();

        // Reset before the checks because CheckField can only turn the flag off.
        SetCanRegister(true);

        inputUsername.CheckField(inputUsername.inputField.text.Length == 0, "Fill your username");

        // The checks run in order, and a later failure on the same field overwrites the earlier
        // message. An empty email fails IsValidEmail and then the length check, so it ends on
        // "Fill your email". An empty password likewise shows "Fill your password" rather than
        // "Password too short".
        inputEmail.CheckField(!IsValidEmail(inputEmail.inputField.text), "Invalid email");

        inputEmail.CheckField(inputEmail.inputField.text.Length == 0, "Fill your email");

        inputPassword.CheckField(inputPassword.inputField.text.Length < 8, "Password too short");

        inputPassword.CheckField(inputPassword.inputField.text.Length == 0, "Fill your password");

        // A mismatch is marked on the confirm field. The two texts are compared as exact strings.
        inputConfirmPassword.CheckField(inputPassword.inputField.text != inputConfirmPassword.inputField.text, "Password did not match");

        if (!canRegister)
            return;

        SetCanRegister(false);

        WWWForm formData = new WWWForm();

        formData.AddField("username", inputUsername.inputField.text);
        formData.AddField("email", inputEmail.inputField.text);
        formData.AddField("password", inputPassword.inputField.text);
        // Unlike sign-in, the device is sent under the array-style key device[].
        formData.AddField("device[]", "android");

        registerAPI.Register(formData, RegisterReturnAPI);
    }

    public void RegisterReturnAPI(string rawData, bool isSuccess)
    {
        if (isSuccess)
        {
            // On success, the message panel's callback returns to the sign-in panel.
            MessageHandler.Instance.ActivePanel("Sign up successful, you can now sign in using the email and password you provided earlier", StartManager.Instance.OpenLogin);
        }
        else
        {
            // If JsonUtility throws on text it cannot read, the catch shows the raw response as
            // the toast instead.
            try
            {
                Message msg = JsonUtility.FromJson<Message>(rawData);
                if (string.IsNullOrEmpty(rawData))
                {
                    ToastMessageHandler.Instance.ActiveToastMessage("Connection failed", false);
                }
                else
                {
                    ToastMessageHandler.Instance.ActiveToastMessage(msg, false);
                }
            }
            catch 
            {
                ToastMessageHandler.Instance.ActiveToastMessage(rawData, false);
            }

        }

        // Runs after either outcome, so the panel accepts a new attempt.
        SetCanRegister(true);
    }

    public void SetCanRegister(bool isTrue)
    {
        canRegister = isTrue;
    }

    void ClearAllField()
    {
        inputUsername.Clear();
        inputEmail.Clear();
        inputPassword.Clear();
        inputConfirmPassword.Clear();
        toggleAgree.isOn = false;
    }

    public void OnValueChangeUsername()
    {
        CheckDigitLetterCharacter(inputUsername.inputField);
    }

    public void OnValueChangePassword()
    {
        CheckDigitLetterCharacter(inputPassword.inputField);
    }

    public void OnValueChangeConfirmPassword()
    {
        CheckDigitLetterCharacter(inputConfirmPassword.inputField);
    }

    void CheckDigitLetterCharacter(InputField inputField)
    {
        if(inputField.text.Length > 0)
        {
            char newCharacter = inputField.text[inputField.text.Length-1];

            if (char.IsDigit(newCharacter) || char.IsLetter(newCharacter))
            {
                return;
            }

            CullLastChar(inputField);
        }
    }

    void CullLastChar(InputField inputField)
    {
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
