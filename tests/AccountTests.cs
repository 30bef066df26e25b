/*
 * Drives the account screens with Play text commands ("call" runs a method, "set" fills a field)
 * and reads results back with Play.Show, covering server address choice, sign-up checks, sign-in
 * and sign-out. Steps that need a backend sit inside a using block around a Server whose ConfigUrl
 * goes to Play.Start. Steps after that block start Play without it and expect connection errors.
 * Type and SignUp fill the register form by field index (0 username, 1 email, 2 password, 3
 * confirmation), and Settings reads back what the app saved.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AccountTests
{
    [Fact]
    public void ServerAddressComesFromTheConfigOrStaysAsSet()
    {
        using (var server = new Server())
        {
            Play.Start(configUrl: server.ConfigUrl);
            Assert.Equal(server.Url, StaticUrl.serverUrl);
        }

        // Console output goes into log so the connection error can be asserted, and the finally
        // block puts Console.Out back even if a step throws, so later tests do not write into this
        // StringWriter.
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            // No config URL is given, so the log is expected to hold "Cannot connect to
            // destination host", yet the address must still come from the base URLs set below.
            Play.Start();
            Play.Do("set ServerUrlHandler.serverUrlType.production.baseUrl http://production");
            Play.Do("set ServerUrlHandler.serverUrlType.development.baseUrl http://development");
            ServerUrlHandler.Instance.urlType = ServerUrlHandler.UrlType.dev;
            Play.Do("call ServerUrlHandler.SetServerUrl");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Cannot connect to destination host", log.ToString());
        Assert.Equal("http://development", StaticUrl.serverUrl);
    }

    [Fact]
    public void SignUpChecksTheFieldsThenOpensLogin()
    {
        using (var server = new Server())
        {
            Play.Start(configUrl: server.ConfigUrl);
            // Registering with every field empty must put a message under each of the first three
            // fields.
            Play.Do("call StartManager.OpenRegister");
            Play.Do("call RegisterHandler.Register");
            Assert.Equal("Fill your username", Play.Show("RegisterField#0.textNotif"));
            Assert.Equal("Fill your email", Play.Show("RegisterField#1.textNotif"));
            Assert.Equal("Fill your password", Play.Show("RegisterField#2.textNotif"));

            // Type returns what the field shows after its change handler runs, so "bob!" coming
            // back as "bob" means the handler drops the "!". The same holds for "short#" and
            // "other-".
            Assert.Equal("bob", Type(0, "bob!", "OnValueChangeUsername"));
            // The email field gets no handler call, so "bob@" stays as typed and is then rejected
            // as "Invalid email".
            Type(1, "bob@");
            // The five letters of "short" are expected to count as too short, and "other" differs
            // from "short", so the confirmation must fail to match.
            Assert.Equal("short", Type(2, "short#", "OnValueChangePassword"));
            Assert.Equal("other", Type(3, "other-", "OnValueChangeConfirmPassword"));
            Play.Do("call RegisterHandler.Register");
            Assert.Equal("Invalid email", Play.Show("RegisterField#1.textNotif"));
            Assert.Equal("Password too short", Play.Show("RegisterField#2.textNotif"));
            Assert.Equal("Password did not match", Play.Show("RegisterField#3.textNotif"));
            // A failed check must not open the message overlay.
            Assert.Equal("hidden", Play.Show("MessageHandler.overlay"));

            SignUp("bob", "bob@example.com", "secret12");
            Assert.Equal("shown", Play.Show("MessageHandler.overlay"));
            Assert.StartsWith("Sign up successful", Play.Show("MessageHandler.messageText"));
            Play.Do("call MessageHandler.Close");
            Assert.Equal("shown", Play.Show("LoginHandler.overlay"));
            Assert.Equal("hidden", Play.Show("RegisterHandler.overlay"));

            // A second sign-up with a taken username, even with a new email, is expected to report
            // the error as a toast, not in the message overlay.
            SignUp("bob", "other@example.com", "secret12");
            Assert.Equal("hidden", Play.Show("MessageHandler.overlay"));
            Assert.Equal("shown", Play.Show("ToastMessageHandler.panel"));
            Assert.Equal("Username is already taken", Play.Show("ToastMessageHandler.messageText"));
        }
    }

    [Fact]
    public void SignInStoresTheUserAndLoadsMain()
    {
        using (var server = new Server())
        {
            Play.Start(configUrl: server.ConfigUrl);
            SignUp("bob", "bob@example.com", "secret12");
            // Closing the success message leaves the login screen open for the steps below.
            Play.Do("call MessageHandler.Close");

            Play.Do("call LoginHandler.Login");
            Assert.Equal("Please insert your Username", Play.Show("LoginHandler.textNotifUsername"));
            Assert.Equal("Please insert your Password", Play.Show("LoginHandler.textNotifPassword"));

            Play.Do("set LoginHandler.inputUsername bob");
            Play.Do("set LoginHandler.inputPassword wrong123");
            Play.Do("call LoginHandler.Login");
            Assert.Equal("Wrong username or password", Play.Show("ToastMessageHandler.messageText"));

            // OnToggleVisible switches the password field between Password and Standard, so two
            // calls bring it back to Password.
            Assert.Equal("Password", Play.Show("LoginHandler.inputPassword.contentType"));
            Play.Do("call LoginHandler.OnToggleVisible");
            Assert.Equal("Standard", Play.Show("LoginHandler.inputPassword.contentType"));
            Play.Do("call LoginHandler.OnToggleVisible");
            Assert.Equal("Password", Play.Show("LoginHandler.inputPassword.contentType"));

            // Remember is switched on before the good login so that rememberMe and userLastLogin
            // can be checked in the saved settings.
            Play.Do("set LoginHandler.toggleRemember true");
            Play.Do("set LoginHandler.inputPassword secret12");
            Play.Do("call LoginHandler.Login");
            Assert.Equal("Welcome", Play.Show("MainHandler.text_EditModeHeader"));
            SettingData settings = Settings();
            Assert.Equal("bob", settings.currentUserData.user);
            Assert.NotEmpty(settings.currentUserData.token);
            Assert.True(settings.rememberMe);
            Assert.Equal("bob", settings.userLastLogin);
        }

        // The server from the block above is disposed and Play starts without its config, so the
        // same login must fail with "Connection failed".
        Play.Start();
        Play.Do("set LoginHandler.inputUsername bob");
        Play.Do("set LoginHandler.inputPassword secret12");
        Play.Do("call LoginHandler.Login");
        Assert.Equal("Connection failed", Play.Show("ToastMessageHandler.messageText"));
    }

    [Fact]
    public void SignOutAsksThenClearsTheUserAndOpensLogin()
    {
        // Settings JSON passed to Play.Start seeds a remembered, signed-in user "bob" with token
        // "abc".
        Play.Start("{\"rememberMe\":true,\"userLastLogin\":\"bob\",\"currentUserData\":{\"user\":\"bob\",\"token\":\"abc\"}}");
        Play.Do("call MainManager.Logout");
        Assert.Equal("shown", Play.Show("ConfirmationHandler.overlay"));
        // Answering No must leave the stored token untouched.
        Play.Do("call ConfirmationHandler.No");
        Assert.Equal("hidden", Play.Show("ConfirmationHandler.overlay"));
        Assert.Equal("abc", Settings().currentUserData.token);

        Play.Do("call MainManager.Logout");
        // Answering Yes must empty the token, keep userLastLogin and prefill the login username
        // with "bob".
        Play.Do("call ConfirmationHandler.Yes");
        Assert.Equal("shown", Play.Show("LoginHandler.overlay"));
        Assert.Equal("bob", Play.Show("LoginHandler.inputUsername"));
        SettingData settings = Settings();
        Assert.Equal("", settings.currentUserData.token);
        Assert.Equal("bob", settings.userLastLogin);
    }

    /// <summary>
    /// Sets the text of register field 0 to 3, runs the named RegisterHandler change handler if one
    /// is given, and returns the text the field then shows.
    /// </summary>
    static string Type(int field, string text, string onValueChange = null)
    {
        Play.Do($"set RegisterField#{field}.inputField {text}");
        if (onValueChange != null) Play.Do("call RegisterHandler." + onValueChange);
        return Play.Show($"RegisterField#{field}.inputField");
    }

    /// <summary>
    /// Reopens the register screen each time and fills the confirmation with the same password, so
    /// only server-side checks can reject the sign-up.
    /// </summary>
    static void SignUp(string username, string email, string password)
    {
        Play.Do("call StartManager.OpenRegister");
        Type(0, username);
        Type(1, email);
        Type(2, password);
        Type(3, password);
        Play.Do("call RegisterHandler.Register");
    }

    /// <summary>
    /// FromJsonOverwrite fills a fresh SettingData, so any field missing from the file keeps its
    /// default.
    /// </summary>
    static SettingData Settings()
    {
        var settings = new SettingData();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Play.SettingsPath), settings);
        return settings;
    }
}
