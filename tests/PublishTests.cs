/*
 * Drives the app through the Play harness to check the publish popup, uploads to a local Server,
 * the tour URL panel and the popup's input checks. Each test starts the app and builds a project
 * on disk. It then issues "set" and "call" commands, or picks a file with Play.Choose, and reads
 * widget state back as strings through Play.Show. The helpers read and patch projectdata.json
 * directly, register and sign in a user on the server, and build a two-scene tour. SignIn starts
 * the app itself, so the upload tests call it before any project is created.
 */
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PublishTests
{
    /// <summary>
    /// Checks that popup edits reach projectdata.json on close and are loaded back into the widgets
    /// on reopen.
    /// </summary>
    [Fact]
    public void PopupEditsGoIntoProjectDataWhenItCloses()
    {
        Play.StartMain();
        // With no project open yet, OpenPopup leaves the popup hidden.
        Play.Do("call PublishPopupHandler.OpenPopup");
        Assert.Equal("hidden", Play.Show("PublishPopupHandler.publishPopup"));

        string project = Play.NewProject();
        Play.Do("call PublishPopupHandler.OpenPopup");
        Assert.Equal("shown", Play.Show("PublishPopupHandler.publishPopup"));
        // Name and category are joined so that one assert covers both defaults of a new project:
        // "Tour" and "Education".
        Assert.Equal("Tour Education", Play.Show("PublishPopupHandler.inputTextProjectName") + " " + Play.Show("SessionHandler.ProjectCategory"));
        Play.Do("set PublishPopupHandler.inputTextProjectName Old Town");
        Play.Do("call PublishPopupHandler.EditProjectDataName");
        Assert.Equal("Old Town", Play.Show("MainHandler.text_EditModeHeader"));
        Play.Do("set PublishPopupHandler.inputTextDescription Streets at dawn");
        Play.Do("call PublishPopupHandler.EditProjectDescription");
        Play.Do("set PublishPopupHandler.categoryDropdown 2");
        Play.Do("call PublishPopupHandler.EditCategory");
        Play.Do("call PublishPopupHandler.EditProjectPrivacyPrivate");
        // The chosen cover.png is saved into the project as thumbnail.png, and the preview keeps
        // the 40x30 size of the source image.
        Play.Choose(Play.Image("cover.png", 40, 30), "call PublishPopupHandler.UploadThumbnail");
        Assert.Equal("thumbnail.png", Play.Show("PublishPopupHandler.inputTextThumbnail"));
        Assert.Equal("40x30", Play.Show("PublishPopupHandler.thumbnailRawImage"));
        Assert.True(File.Exists(Path.Combine(project, "thumbnail.png")));
        Play.Do("call PublishPopupHandler.ClosePopup");

        Assert.Equal("hidden", Play.Show("PublishPopupHandler.publishPopup"));
        var data = Read(project);
        // Dropdown index 2, set earlier, is stored by its label "Property" and not by its number.
        Assert.Equal(("Old Town", "Streets at dawn", "Property", "private", "thumbnail.png"), (data.projectTitle, data.description, data.category, data.privacy, data.thumbnail));

        Play.Do("call PublishPopupHandler.OpenPopup");
        Assert.Equal("Streets at dawn", Play.Show("PublishPopupHandler.inputTextDescription"));
        // The selected option appears in brackets, so index 2 is restored from the stored
        // "Property" label.
        Assert.Equal("0 Education, 1 Tourism, [2 Property], 3 Culture", Play.Show("PublishPopupHandler.categoryDropdown"));
        Assert.Equal("private true false", Play.Shows("SessionHandler.ProjectPrivacy", "PublishPopupHandler.togglePrivate", "PublishPopupHandler.togglePublic"));
    }

    /// <summary>
    /// Publishes a new tour to the local server, checks the stored files, then publishes again and
    /// expects an update that keeps the same id.
    /// </summary>
    [Fact]
    public void UploadSendsTheProjectThenUpdatesIt()
    {
        using (var server = new Server())
        {
            SignIn(server);
            string project = TourProject();
            Play.Do("call PublishPopupHandler.OpenPopup");
            Describe();
            Play.Do("call PublishPopupHandler.Publish");
            // The confirmation appears while the progress panel is already shown at 0 %.
            Assert.Equal("Publish Tour?\nAll progress will be saved", Play.Show("ConfirmationHandler.messageText"));
            Assert.Equal("shown", Play.Show("PublishPopupHandler.publishProgress"));
            Assert.Equal("0 %", Play.Show("PublishProgressHandler.textProgress"));
            Play.Do("call ConfirmationHandler.Yes");

            Assert.Equal("Upload success", Play.Show("MessageHandler.messageText"));
            Assert.Equal("hidden", Play.Show("PublishPopupHandler.publishProgress"));
            // After success the panel is hidden but its text still reads 99 %.
            Assert.Equal("99 %", Play.Show("PublishProgressHandler.textProgress"));
            string id = Read(project).projectId;
            // The server stores each upload under a data-* folder, in a subfolder named by the
            // project id; Single requires exactly one such folder.
            string stored = Directory.GetDirectories(Play.Root, "data-*").Select(d => Path.Combine(d, id)).Single(Directory.Exists);
            // Paths are made relative, given forward slashes and sorted, so the comparison is the
            // same on every platform.
            var sent = Directory.GetFiles(stored, "*", SearchOption.AllDirectories).Select(f => f.Substring(stored.Length + 1).Replace('\\', '/')).OrderBy(f => f);
            Assert.Equal(new[] { "audios/tone.mp3", "images/1.png", "images/2.png", "images/images/slide.png", "thumbnail/file.dat", "vr_data/file.dat" }, sent);
            string vrData = File.ReadAllText(Path.Combine(project, "vrdata.json"));
            // The vr_data upload must match the local vrdata.json text exactly.
            Assert.Equal(vrData, File.ReadAllText(Path.Combine(stored, "vr_data/file.dat")));
            // Both scenes refer to the same audio, so its name appears twice while the file is
            // sent once.
            Assert.Equal(2, Regex.Matches(vrData, "\"tone.mp3\"").Count);

            Play.Do("call MessageHandler.Close");
            Assert.Equal("hidden", Play.Show("PublishPopupHandler.publishPopup"));
            // The tour URL is the fixed base plus the id the server assigned.
            Assert.Equal("https://tour.example/?id=" + id, Play.Show("TourUrl.urlText"));

            Play.Do("call PublishPopupHandler.OpenPopup");
            Play.Do("call PublishPopupHandler.Publish");
            // An existing projectId turns the second publish into an update with a different
            // prompt.
            Assert.Equal("Update published project?\nAll progress will be saved", Play.Show("ConfirmationHandler.messageText"));
            Assert.Equal("0 %", Play.Show("PublishProgressHandler.textProgress"));
            Play.Do("call ConfirmationHandler.Yes");
            Assert.Equal("Upload success", Play.Show("MessageHandler.messageText"));
            Assert.Equal(id, Read(project).projectId);
        }
    }

    /// <summary>
    /// The URL panel shows only for a project with a projectId, and it clears when the start page
    /// opens again.
    /// </summary>
    [Fact]
    public void TourUrlShowsForAPublishedProjectAndCopies()
    {
        Play.StartMain();
        string project = Play.NewProject();
        Assert.Equal("[hidden, hidden]", Play.Show("TourUrl.tourComponentList"));
        SetProjectId(project, "5f1c0a");

        Play.Do("call MainHandler.OpenContentStart");
        Play.Choose(project, "call ProjectHandler.OpenExistingProject");
        Assert.Equal("https://tour.example/?id=5f1c0a", Play.Show("TourUrl.urlText"));
        Assert.Equal("[shown, shown]", Play.Show("TourUrl.tourComponentList"));
        Play.Do("call TourUrl.CopyUrl");
        Assert.Equal("https://tour.example/?id=5f1c0a", GUIUtility.systemCopyBuffer);
        Assert.Equal("Url copied to clipboard", Play.Show("ToastMessageHandler.messageText"));

        Play.Do("call MainHandler.OpenContentStart");
        Assert.Equal("", Play.Show("TourUrl.urlText"));
        Assert.Equal("[hidden, hidden]", Play.Show("TourUrl.tourComponentList"));
    }

    /// <summary>
    /// Publish needs both a description and a thumbnail, and a thumbnail that is too large is
    /// refused without replacing the current one.
    /// </summary>
    [Fact]
    public void PopupRefusesMissingOrTooLargeFiles()
    {
        Play.StartMain();
        string project = Play.NewProject();
        Play.Do("call PublishPopupHandler.OpenPopup");
        Play.Do("call PublishPopupHandler.Publish");
        Assert.Equal("Insert description and thumbnail file before upload", Play.Show("MessageHandler.messageText"));
        Assert.Equal("hidden", Play.Show("PublishPopupHandler.publishProgress"));

        Play.Do("call MessageHandler.Close");
        Play.Do("set PublishPopupHandler.inputTextDescription Streets at dawn");
        // A description alone is still not enough.
        Play.Do("call PublishPopupHandler.Publish");
        Assert.Equal("Insert description and thumbnail file before upload", Play.Show("MessageHandler.messageText"));

        Play.Choose(Play.Image("cover.png", 40, 30), "call PublishPopupHandler.UploadThumbnail");
        string large = Path.Combine(Play.Folder("media"), "large.jpg");
        // A zero-filled file of 256001 bytes, large enough to be refused.
        File.WriteAllBytes(large, new byte[256001]);
        Play.Choose(large, "call PublishPopupHandler.UploadThumbnail");
        Assert.Equal("File size is too large", Play.Show("MessageHandler.messageText"));
        Assert.Equal("thumbnail.png 40x30", Play.Show("PublishPopupHandler.inputTextThumbnail") + " " + Play.Show("PublishPopupHandler.thumbnailRawImage"));
        // The refused jpg is not copied, and the earlier png and its preview stay.
        Assert.False(File.Exists(Path.Combine(project, "thumbnail.jpg")));
    }

    /// <summary>
    /// Expects a different message for an id the server does not know, for a wrong token and for an
    /// empty token.
    /// </summary>
    [Fact]
    public void UploadFailsForUnknownIdOrToken()
    {
        using (var server = new Server())
        {
            SignIn(server);
            string project = Play.NewProject();
            Play.AddScene(Play.Image("a.png"));
            Play.Do("call PublishPopupHandler.OpenPopup");
            Describe();
            Play.Do("call PublishPopupHandler.ClosePopup");
            // "5f1c0a" was never issued by this server, so the upload hits an unknown id.
            SetProjectId(project, "5f1c0a");
            Play.Choose(project, "call ProjectHandler.OpenExistingProject");

            Assert.Equal("Upload failed.\nDatabase not found", Upload());
            SessionHandler.Instance.CurrentUserData.token = "abc";
            Assert.Equal("Upload failed", Upload());
            SessionHandler.Instance.CurrentUserData.token = "";
            Assert.Equal("Token empty", Upload());
        }
    }

    /// <summary>
    /// JsonUtility cannot create a ScriptableObject through FromJson, so an instance is created
    /// first and then filled with FromJsonOverwrite.
    /// </summary>
    static ProjectData Read(string project)
    {
        var data = ScriptableObject.CreateInstance<ProjectData>();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(project, "projectdata.json")), data);
        return data;
    }

    static void SetProjectId(string project, string id)
    {
        string path = Path.Combine(project, "projectdata.json");
        // Replaces the text of an empty projectId entry, which depends on the exact spacing
        // `"projectId": ""`. If the id is already set or the spacing differs, the file stays
        // unchanged and no error is raised.
        File.WriteAllText(path, File.ReadAllText(path).Replace("\"projectId\": \"\"", "\"projectId\": \"" + id + "\""));
    }

    static void SignIn(Server server)
    {
        using (var client = new WebClient())
            client.UploadValues(server.Url + "/api/v1/auth/register", new NameValueCollection { { "username", "alice" }, { "email", "alice@example.com" }, { "password", "secret123" }, { "device[]", "android" } });
        // Starts the app with no settings argument and with the server's config URL.
        Play.Start(null, server.ConfigUrl);
        Play.Do("set LoginHandler.inputUsername alice");
        Play.Do("set LoginHandler.inputPassword secret123");
        Play.Do("call LoginHandler.Login");
    }

    static string TourProject()
    {
        string project = Play.NewProject();
        Play.AddScene(Play.Image("a.png"));
        Play.AddScene(Play.Image("b.png"));
        // Adds one hotspot and sets click type 2, whose configure step opens ConfigImagePopup,
        // where slide.png is added as a slide.
        Play.Do("call HotspotComponentHandler.AddNewHotspot");
        Play.Do("set HotspotObj.dropdownClickType 2");
        Play.Do("call HotspotObj.OnDropdownClickTypeEdit");
        Play.Do("call HotspotObj.ConfigurePopup");
        Play.Choose(Play.Image("slide.png", 40, 30), "call ConfigImagePopup.AddImage");
        Play.Do("call ConfigImagePopup.OnSave");
        string audio = Play.Ffmpeg(Path.Combine(Play.Folder("media"), "tone.mp3"), "-f lavfi -i sine=duration=1");
        // Scenes are visited from 1 down to 0. The mp3 is uploaded only on the first pass, and
        // scene 0 selects the entry already in the library.
        for (int scene = 1; scene >= 0; scene--)
        {
            Play.Do("call SceneThumbnail#" + scene + ".SelectScenario");
            Play.Do("call SceneComponentHandler.AddAudio");
            if (scene == 1) Play.Choose(audio, "call AudioLibraryHandler.UploadNewAudio");
            Play.Do("call AudioLibraryObj.OnSelect");
            Play.Do("call AudioLibraryHandler.OnChoose");
        }
        return project;
    }

    /// <summary>
    /// Fills the two inputs Publish requires: a description and a thumbnail.
    /// </summary>
    static void Describe()
    {
        Play.Do("set PublishPopupHandler.inputTextDescription Streets at dawn");
        Play.Do("call PublishPopupHandler.EditProjectDescription");
        Play.Choose(Play.Image("cover.png", 40, 30), "call PublishPopupHandler.UploadThumbnail");
    }

    /// <summary>
    /// Closes any earlier message first, then runs a full publish and returns the resulting message
    /// text.
    /// </summary>
    static string Upload()
    {
        Play.Do("call MessageHandler.Close");
        Play.Do("call PublishPopupHandler.OpenPopup");
        Play.Do("call PublishPopupHandler.Publish");
        Play.Do("call ConfirmationHandler.Yes");
        return Play.Show("MessageHandler.messageText");
    }
}
