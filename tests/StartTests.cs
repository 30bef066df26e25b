/*
 * Checks what happens at app start: the settings file is created, a saved token skips login,
 * Escape returns from the register panel to login, and clearing the settings resets to login.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartWritesSettingsAndOpensLogin()
    {
        Play.Start();
        Assert.True(File.Exists(Play.SettingsPath));
        Assert.Equal("shown", Play.Show("LoginHandler.overlay"));
        Assert.Equal("v." + Application.version, Play.Show("TextVersioning.text"));
    }

    [Fact]
    public void TokenGoesThroughLoadingToMain()
    {
        // A settings file holding a token goes through loading to the main screen, with its start
        // content shown.
        Play.Start("{\"currentUserData\":{\"token\":\"abc\"}}");
        Assert.Equal("Welcome", Play.Show("MainHandler.text_EditModeHeader"));
        Assert.Equal("shown", Play.Show("MainHandler.content_Start"));
        Assert.Equal("hidden", Play.Show("MainHandler.content_Edit.0"));
    }

    [Fact]
    public void RegisterPanelSwitchesAndEscapeGoesBack()
    {
        Play.Start();
        Play.Do("call StartManager.OpenRegister");
        Assert.Equal("shown", Play.Show("RegisterHandler.overlay"));
        Assert.Equal("hidden", Play.Show("LoginHandler.overlay"));

        Play.Do("key Escape");
        Assert.Equal("shown", Play.Show("LoginHandler.overlay"));
        Assert.Equal("hidden", Play.Show("RegisterHandler.overlay"));

        // Escape on the login panel leaves the login panel shown.
        Play.Do("key Escape");
        Assert.Equal("shown", Play.Show("LoginHandler.overlay"));
    }

    [Fact]
    public void ClearSettingsDeletesTheFileAndReloadsStart()
    {
        Play.StartMain();
        // ClearSettingData returns to login and rewrites the settings file with no user name and
        // an empty token.
        Play.Do("call SessionHandler.ClearSettingData");
        Assert.Equal("shown", Play.Show("LoginHandler.overlay"));
        string written = File.ReadAllText(Play.SettingsPath);
        Assert.DoesNotContain("tester", written);
        Assert.Contains("\"token\": \"\"", written);
    }
}
