/*
 * Tests the project lifecycle: the welcome page's recent list, new and existing projects, adding,
 * replacing, duplicating and deleting scenes, saving, and scene names and view points.
 * WriteProject builds project folders directly on disk, and OpenProject opens one through the
 * folder dialog. Each string passed for a room is appended inside that room's JSON object. Is,
 * Call, Dialog and Number shorten the Play calls, with Number parsing in the invariant culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProjectTests
{
    [Fact]
    public void WelcomeListsValidRecentProjectsNewestFirst()
    {
        // The settings list 13 recent projects: one with a missing folder, one whose folder has
        // data that is not a valid project, and 11 valid ones. The welcome page is expected to
        // show 10 of them, starting with P0, and to drop the two bad entries from the stored
        // settings.
        var settings = new SettingData { currentUserData = new UserData { token = "abc" } };
        string invalid = Play.Folder("invalid");
        File.WriteAllText(Path.Combine(invalid, "projectdata.json"), "{}");
        settings.recentProjectList.Add(new RecentProject("Gone", Path.Combine(Play.Root, "gone")));
        settings.recentProjectList.Add(new RecentProject("Invalid", invalid));
        for (int i = 0; i < 11; i++) settings.recentProjectList.Add(new RecentProject("P" + i, WriteProject("P" + i)));
        Play.Start(JsonUtility.ToJson(settings));

        Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<ProjectRecentObj>().Length);
        Is("P0", "ProjectRecentObj.text_Name");
        string stored = File.ReadAllText(Play.SettingsPath);
        Assert.DoesNotContain("Gone", stored);
        Assert.DoesNotContain("Invalid", stored);

        // Opening the fourth entry loads P3 and puts it at the top of the recent list.
        Call("ProjectRecentObj#3.Open");
        Is("P3", "MainHandler.text_EditModeHeader");
        Is("P3", "ProjectRecentObj.text_Name");
    }

    [Fact]
    public void NewProjectChecksTitleAndCreatesProjectFolder()
    {
        Play.StartMain();
        Call("ProjectHandler.OpenNewProject");
        Is("shown", "ProjectHandler.newProject");
        string location = Play.Show("ProjectHandler.inputNewProjectLocation");
        Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), location);

        string folder = Play.Folder("projects");
        // The folder dialog is answered with the new folder, which then fills the location field.
        Dialog(folder, "ProjectHandler.ChangeProjectLocation");
        Is(folder, "ProjectHandler.inputNewProjectLocation");
        Directory.CreateDirectory(Path.Combine(folder, "Taken"));
        // The titles are tried in turn: empty, one with a special character, one whose folder
        // already exists, and finally a valid one, which shows no toast and creates the project.
        foreach (var (title, toast) in new[] { ("", "Project title cannot be empty"), ("Tour!", "Project name cannot contain special character"), ("Taken", "Project already exist"), ("Tour", null) })
        {
            Play.Do("set ProjectHandler.inputNewProjectTitle " + title);
            Call("ProjectHandler.CreateProject");
            if (toast != null) Is(toast, "ToastMessageHandler.messageText");
        }
        string project = Path.Combine(folder, "Tour");
        foreach (string part in new[] { "images/images", "audios" }) Assert.True(Directory.Exists(Path.Combine(project, part)));
        foreach (string file in new[] { "projectdata.json", "vrdata.json" }) Assert.True(File.Exists(Path.Combine(project, file)));
        Is("Tour", "MainHandler.text_EditModeHeader");
        Is("Tour", "ProjectRecentObj.text_Name");
    }

    [Fact]
    public void OpenExistingProjectNeedsItsDataFiles()
    {
        Play.StartMain();
        string project = Play.NewProject("Old");
        // A second start wipes the settings. A folder without the data files must be refused,
        // while the project made above opens.
        Play.StartMain();
        Dialog(Play.Folder("plain"), "ProjectHandler.OpenExistingProject");
        Is("Project is invalid", "MessageHandler.messageText");
        Dialog(project, "ProjectHandler.OpenExistingProject");
        Is("Old", "MainHandler.text_EditModeHeader");
    }

    [Fact]
    public void AddedScenesAreCopiedThumbnailedAndShown()
    {
        Play.StartMain();
        string images = Path.Combine(Play.NewProject(), "images");
        Play.AddScene(Play.Image("wide.png", 640, 320));
        Play.AddScene(Play.Image("tall.png", 100, 300));
        // Scenes are copied into images under numbered names, so the second image becomes 2.png.
        Assert.True(File.Exists(Path.Combine(images, "2.png")));
        Is("New Room", "SceneThumbnail#0.text_Footer");
        // Thumbnails fit within 256 px: 640 by 320 gives 256 by 128, and 100 by 300 gives 300 →
        // 256 with 100 × 256 / 300 ≈ 85.
        Is("256x128", "SceneThumbnail#0.thumbnailRawImage");
        Is("New Room (2)", "SceneThumbnail#1.text_Footer");
        Is("85x256", "SceneThumbnail#1.thumbnailRawImage");
        Is("shown", "SceneThumbnail#1.outline");
        Is("texture 100x300", "SphereEditModeHandler.sphereRend");
        // With its file deleted, the first scene still finishes selecting: the progress overlay is
        // hidden and the sphere gets a 4 by 4 texture.
        File.Delete(Path.Combine(images, "1.png"));
        Call("SceneThumbnail#0.SelectScenario");
        Is("hidden texture 4x4", "ProcessNotifHandler.overlay", "SphereEditModeHandler.sphereRend");

        // The video scene is stored as 1.mp4 and played from the project folder.
        Play.AddScene(Video());
        Is("320x160", "SceneThumbnail#2.thumbnailRawImage");
        Is(Path.Combine(images, "1.mp4") + ", playing", "VrVideoHandler.vidPlayer");
    }

    [Fact]
    public void SelectedSceneFillsFieldsAndTakesViewFromCamera()
    {
        Play.StartMain();
        // Makes rooms R0 and R1; only R1 gets a description and a view rotation of 45.
        OpenProject("", ",'roomDescription':'Stairs','roomRotation':{'y':45}");
        Call("SceneThumbnail#1.SelectScenario");
        Is("R1", "SceneComponentHandler.inputName");
        Is("Stairs", "SceneComponentHandler.inputDescription");
        Assert.EndsWith("2.png", Play.Show("SceneComponentHandler.inputImageUrl"));
        Is("45", "SceneComponentHandler.inputViewPointY");

        // Dragging from x 500 to x 100 before SetFromCurrentView is expected to store a Y rotation
        // of 5.
        foreach (string mouse in new[] { "500 500 down", "100 500", "100 500 up" }) Play.Do("mouse " + mouse);
        Call("SceneComponentHandler.SetFromCurrentView");
        Assert.Equal(5, Number("SessionHandler.VrDataRoomList.1.roomRotation.y"), 3);

        Call("MainHandler.OpenHotspotComponent");
        Is("hidden", "MainHandler.sceneComponentTab.body");
        Is("shown", "MainHandler.hotspotComponentTab.body");
    }

    [Fact]
    public void SetFirstDuplicateAndDeleteAfterConfirmation()
    {
        Play.StartMain();
        // R1 holds a navigation hotspot targeting room 0 and a text popup titled Note.
        string images = Path.Combine(OpenProject("", ",'roomButton':[{'roomTargetIndex':0}],'roomInfo':[{'title':'Note'}]"), "images");
        Call("SceneThumbnail#1.SelectScenario");
        // Setting R1 first swaps the rooms. Its hotspot's target must follow R0 to index 1, so the
        // dropdown lists R0 as item 1.
        Call("SceneComponentHandler.ConfirmSceneSetFirst");
        Call("ConfirmationHandler.Yes");
        Is("R1", "SceneThumbnail#0.text_Footer");
        Is("shown", "SceneThumbnail#0.icon_Home");
        Call("MainHandler.OpenHotspotComponent");
        Is("R0 (Navigation) 0 R1, [1 R0]", "HotspotObj.textName", "HotspotObj.dropdownClickNavigation");

        // Duplicating copies the image to the next number, 3.png, along with both hotspot lists.
        Call("SceneComponentHandler.ConfirmSceneDuplicate");
        Call("ConfirmationHandler.Yes");
        Is("R1", "SceneThumbnail#2.text_Footer");
        Assert.True(File.Exists(Path.Combine(images, "3.png")));
        Is("1", "SessionHandler.VrDataRoomList.2.roomButton.Count");
        Is("Note", "SessionHandler.VrDataRoomList.2.roomInfo.0.title");

        Call("SceneThumbnail#0.SelectScenario");
        // Deletion uses swapped labels, so No deletes. The deleted room is R1, which has been at
        // index 0 since the swap, so its file 2.png goes and selection falls on R0.
        Call("SceneComponentHandler.ConfirmSceneDelete");
        Is("Yes", "ConfirmationHandler.noText");
        Call("ConfirmationHandler.No");
        Is("2", "SessionHandler.VrDataRoomList.Count");
        Assert.False(File.Exists(Path.Combine(images, "2.png")));
        Is("R0", "SceneComponentHandler.inputName");
    }

    [Fact]
    public void ReplacePictureKeepsFileNameAndRefusesOtherFormatsOrOver5MB()
    {
        Play.StartMain();
        string images = Path.Combine(Play.NewProject(), "images");
        // Random pixels keep the 1400 by 1400 PNG from compressing much. The raw data is 1400 ×
        // 1400 × 3 = 5,880,000 bytes, above the 5 MB limit.
        string big = Play.Ffmpeg(Path.Combine(Play.Folder("media"), "big.png"), "-f rawvideo -pix_fmt rgb24 -s 1400x1400 -i /dev/urandom -frames:v 1");
        Play.AddScene(big);
        Is("Max file size is 5MB", "MessageHandler.messageText");
        Play.AddScene(Play.Image("room.png"));
        string video = Video();
        Play.AddScene(video);

        Call("SceneThumbnail#0.SelectScenario");
        Call("SceneComponentHandler.ConfirmSceneEditPicture");
        // Replacing scene 0 with a 100 by 300 JPEG updates the thumbnail to 85 by 256 and the
        // sphere to 100 by 300.
        Dialog(Play.Image("tall.jpg", 100, 300), "ConfirmationHandler.Yes");
        Is("85x256", "SceneThumbnail#0.thumbnailRawImage");
        Is("texture 100x300", "SphereEditModeHandler.sphereRend");

        // Replacements are refused for a video on an image scene, for the big file, and for a JPEG
        // on scene 1, which is the video.
        foreach (var (scene, file, message) in new[] { (0, video, "File format must be the same"), (0, big, "Max file size is 5MB"), (1, Play.Image("still.jpeg"), "File format must be the same") })
        {
            Call("SceneThumbnail#" + scene + ".SelectScenario");
            Call("SceneComponentHandler.ConfirmSceneEditPicture");
            Dialog(file, "ConfirmationHandler.Yes");
            Is(message, "MessageHandler.messageText");
        }
        // Only 1.mp4 and 1.png remain, so the accepted JPEG replacement kept the name 1.png.
        Assert.Equal(new[] { "1.mp4", "1.png" }, Directory.GetFiles(images).Select(Path.GetFileName).OrderBy(name => name));
    }

    [Fact]
    public void SaveWritesEditsAndKeepsOnlyNamedSlideImages()
    {
        Play.StartMain();
        // The slide points at an image outside the project whose name contains a space.
        string project = OpenProject(",'imageSlidePopup':[{'content':{'slides':[{'imgUrl':'" + Play.Image("my photo.png") + "'}]}}]");
        string slides = Path.Combine(project, "images", "images");
        File.WriteAllText(Path.Combine(slides, "old.png"), "");
        Play.Do("set SceneComponentHandler.inputName Hall");
        Call("SceneComponentHandler.OnUpdateSceneName");
        Call("MainManager.SaveProject");
        Is("Project has been saved", "ToastMessageHandler.messageText");
        string saved = File.ReadAllText(Path.Combine(project, "vrdata.json"));
        Assert.Contains("\"Hall\"", saved);
        Assert.Contains("\"/images/myphoto.png\"", saved);
        // Saving copies the slide image as myphoto.png, stores it as "/images/myphoto.png", and
        // removes old.png, which no slide names.
        Assert.Equal(new[] { "myphoto.png" }, Directory.GetFiles(slides).Select(Path.GetFileName));
    }

    [Fact]
    public void AddSceneButtonFollowsTheProjectAndBackReturnsToWelcome()
    {
        Play.StartMain();
        // The add-scene button is disabled until a project is open, and again after going back to
        // the welcome page.
        Is("false", "AddSceneThumbnail.button.enabled");
        Play.NewProject();
        Is("true", "AddSceneThumbnail.button.enabled");
        Call("MainManager.ConfirmBackToMain");
        Assert.StartsWith("Are you sure want to back to welcome page?", Play.Show("ConfirmationHandler.messageText"));
        Call("ConfirmationHandler.Yes");
        Is("false", "AddSceneThumbnail.button.enabled");
        Is("Welcome", "MainHandler.text_EditModeHeader");
        Is("shown", "MainHandler.content_Start");
        Is("hidden", "MainHandler.content_Edit.0");
    }

    [Fact]
    public void NamesStayUniqueViewPointWrapsAndDeleteRepointsTargets()
    {
        Play.StartMain();
        // Four rooms are created, and only room 0 has hotspots, which target rooms 1, 2 and 3.
        OpenProject(",'roomButton':[{'roomTargetIndex':1},{'roomTargetIndex':2},{'roomTargetIndex':3}]", "", "", "");
        // Renaming scene 2 to Hall twice keeps Hall. Scenes 1 and 0 then get "Hall (2)" and "Hall
        // (3)".
        foreach (var (scene, kept) in new[] { (2, "Hall"), (2, "Hall"), (1, "Hall (2)"), (0, "Hall (3)") })
        {
            Call("SceneThumbnail#" + scene + ".SelectScenario");
            Play.Do("set SceneComponentHandler.inputName Hall");
            Call("SceneComponentHandler.OnUpdateSceneName");
            Is(kept, "SceneThumbnail#" + scene + ".text_Footer");
        }
        // Typed view points wrap: 270 → −90, −200 → 160, 90 stays 90. The sphere pivot shows the
        // same angle in 0 to 360, so −90 becomes 270.
        foreach (var (typed, stored) in new[] { (270, -90), (-200, 160), (90, 90) })
        {
            Play.Do("set SceneComponentHandler.inputViewPointY " + typed);
            Call("SceneComponentHandler.OnUpdateViewPointY");
            Assert.Equal(stored, Number("SessionHandler.VrDataRoomList.0.roomRotation.y"), 3);
            Assert.Equal((stored + 360) % 360, Number("SphereEditModeHandler.spherePivot.localEulerAngles.y"), 3);
        }
        // Deleting room 2 changes the targets 1, 2, 3 into 1, 0, 2: the target of the deleted room
        // becomes 0, and the target past it shifts down by one.
        Call("SceneThumbnail#2.SelectScenario");
        Call("SceneComponentHandler.ConfirmSceneDelete");
        Call("ConfirmationHandler.No");
        Assert.Equal(new[] { "1", "0", "2" }, new[] { 0, 1, 2 }.Select(i => Play.Show("SessionHandler.VrDataRoomList.0.roomButton." + i + ".roomTargetIndex")));
    }

    static void Is(string expected, params string[] paths) => Assert.Equal(expected, Play.Shows(paths));

    static void Call(string method) => Play.Do("call " + method);

    static void Dialog(string answer, string method) => Play.Choose(answer, "call " + method);

    static float Number(string path) => float.Parse(Play.Show(path), CultureInfo.InvariantCulture);

    static string Video() => Play.Ffmpeg(Path.Combine(Play.Folder("media"), "walk.mp4"), "-f lavfi -i testsrc=s=320x160:d=1 -pix_fmt yuv420p");

    /// <summary>
    /// Each room i gets a copy of a generated image as (i + 1).png and the name R{i}, with its
    /// extra JSON appended inside the room object. The rooms array is rewritten in place.
    /// </summary>
    static string WriteProject(string title, params string[] rooms)
    {
        string folder = Play.Folder(title);
        string images = Directory.CreateDirectory(Path.Combine(folder, "images")).FullName;
        for (int i = 0; i < rooms.Length; i++)
        {
            File.Copy(Play.Image("room.png"), Path.Combine(images, (i + 1) + ".png"));
            rooms[i] = "{'roomTexture':'" + (i + 1) + ".png','roomName':'R" + i + "'" + rooms[i] + "}";
        }
        File.WriteAllText(Path.Combine(folder, "projectdata.json"), "{\"projectTitle\":\"" + title + "\"}");
        // Fixtures are written with single quotes and turned into double quotes here. Every single
        // quote is replaced, so fixture text cannot contain an apostrophe.
        File.WriteAllText(Path.Combine(folder, "vrdata.json"), ("{'roomList':[" + string.Join(",", rooms) + "]}").Replace('\'', '"'));
        return folder;
    }

    static string OpenProject(params string[] rooms)
    {
        string folder = WriteProject("Fixture", rooms);
        Dialog(folder, "ProjectHandler.OpenExistingProject");
        return folder;
    }
}
