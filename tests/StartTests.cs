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
        Play.Start("{\"currentUserData\":{\"token\":\"abc\"}}");
        Assert.Equal("Welcome", Play.Show("MainHandler.text_EditModeHeader"));
        Assert.Equal("shown", Play.Show("MainHandler.content_Start"));
    }
}
