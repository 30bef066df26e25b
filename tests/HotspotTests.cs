/*
 * Tests hotspot editing and preview end to end through Play's text commands. TwoScenes builds a
 * fresh project with two image scenes and can add hotspots to the scene selected after the second
 * add. Drag, Retype and ViewPoint wrap the command sequences used repeatedly. Paths ending in "#n"
 * address the nth instance of a component, and Play.Shows joins several values with single spaces,
 * so one assertion can check many fields at once. Room addresses the room data behind the hotspot
 * handler's selected room.
 */
using System;
using System.IO;
using Xunit;

public class HotspotTests
{
    /// <summary>
    /// The room behind this prefix holds four hotspot lists: roomButton, roomInfo, imageSlidePopup
    /// and videoSlidePopup.
    /// </summary>
    const string Room = "HotspotComponentHandler.selectedRoom.";

    static void TwoScenes(int hotspots)
    {
        Play.StartMain();
        Play.NewProject();
        Play.AddScene(Play.Image("a.png"));
        Play.AddScene(Play.Image("b.png"));
        for (int i = 0; i < hotspots; i++) Call("HotspotComponentHandler.AddNewHotspot");
    }

    static void Call(string method) => Play.Do("call " + method);

    static void Set(string field, object value) => Play.Do($"set {field} {value}");

    /// <summary>
    /// Presses at the screen center and moves steps times by dx, dy, then releases at 0, 0. For
    /// example, Drag(-100, -100, 1) presses at (960, 540) and moves once to (860, 440).
    /// </summary>
    static void Drag(int dx, int dy, int steps)
    {
        Play.Do("mouse 960 540 down");
        for (int i = 1; i <= steps; i++) Play.Do($"mouse {960 + i * dx} {540 + i * dy}");
        Play.Do("mouse 0 0 up");
    }

    /// <summary>
    /// The dropdown index picks the hotspot type in the order used below: 0 navigation, 1 text
    /// popup, 2 image popup, 3 video popup. The edit handler must be called after setting the index
    /// for the change to apply.
    /// </summary>
    static void Retype(string hotspot, int type)
    {
        Set(hotspot + ".dropdownClickType", type);
        Call(hotspot + ".OnDropdownClickTypeEdit");
    }

    static void ViewPoint(int y)
    {
        Set("SceneComponentHandler.inputViewPointY", y);
        Call("SceneComponentHandler.OnUpdateViewPointY");
    }

    [Fact]
    public void AddedHotspotFacesTheViewIsSelectedTargetedAndDeleted()
    {
        TwoScenes(0);
        ViewPoint(30);
        // After a view point of 30 and one drag of (−100, −100), the new hotspot is expected at
        // rotation −10, −20, named as a navigation to the first scene.
        Drag(-100, -100, 1);
        Call("HotspotComponentHandler.AddNewHotspot");
        Assert.Equal("-10 -20 New Room (Navigation) [0 New Room], 1 New Room (2)", Play.Shows("HotspotObj.inputRotationX", "HotspotObj.inputRotationY", "HotspotObj.textName", "HotspotObj.dropdownClickNavigation"));
        // Keeps the text between the first and second 'w' of the transform dump, so the camera and
        // the button are compared on that segment only.
        string world(string target) => Play.Show(target + ".transform").Split('w')[1];
        Assert.Equal(world("Camera"), world("HotspotButton"));
        Set("HotspotObj.dropdownClickNavigation", 1);
        Call("HotspotObj.OnDropdownClickNavigationEdit");
        // Choosing dropdown item 1 stores target index 1 on the first roomButton entry.
        Assert.Equal("1", Play.Show(Room + "roomButton.0.roomTargetIndex"));

        Call("HotspotComponentHandler.AddNewHotspot");
        // The hotspot added last holds the outline, and selecting #0 moves the outline to it.
        Assert.Equal("hidden shown", Play.Shows("HotspotButton#0.outline", "HotspotButton#1.outline"));
        Call("HotspotButton#0.OnSelectHotspotButton");
        Assert.Equal("shown hidden", Play.Shows("HotspotButton#0.outline", "HotspotButton#1.outline"));

        // Hotspot deletion also uses swapped labels: the no button reads "Yes", and pressing No
        // deletes, leaving one roomButton entry and no HotspotButton#1.
        Call("HotspotObj#1.ConfirmDeleteHotspot");
        Assert.Equal("Delete hotspot? Yes", Play.Shows("ConfirmationHandler.messageText", "ConfirmationHandler.noText"));
        Call("ConfirmationHandler.No");
        Assert.StartsWith("1 Exception", Play.Shows(Room + "roomButton.Count", "HotspotButton#1"));
        // The first scene has no hotspots, so selecting it leaves no HotspotObj to show.
        Call("SceneThumbnail#0.SelectScenario");
        Assert.StartsWith("Exception", Play.Show("HotspotObj"));
    }

    [Fact]
    public void AnglesWrapIntoHalfTurns()
    {
        TwoScenes(0);
        ViewPoint(170);
        Drag(200, 0, 1);
        Call("HotspotComponentHandler.AddNewHotspot");
        Assert.Equal("170", Play.Show("HotspotObj.inputRotationY"));
        // Each typed X wraps into a half turn: −200 → 160, 540 → 180, −190 → 170, 370 → 10. Y gets
        // the negated input and is expected at the negated result, so 540 gives 180 while −540
        // gives −180.
        foreach (var (typed, wrapped) in new[] { (-200, 160), (540, 180), (-190, 170), (370, 10) })
        {
            Set("HotspotObj.inputRotationX", typed);
            Set("HotspotObj.inputRotationY", -typed);
            Call("HotspotObj.OnUpdateRotation");
            Assert.Equal($"{{\"x\":{wrapped}.0,\"y\":{-wrapped}.0,\"z\":0.0}}", Play.Show(Room + "roomButton.0.buttonRotation"));
        }
        // After the last pair (10, −10), the button's local angles read 10 and 350, because local
        // Euler angles are reported in the 0 to 360 range.
        Assert.Contains("local angles (10.00, 350.00, 0.00)", Play.Show("HotspotButton.transform"));
    }

    [Fact]
    public void TypeChangesMoveTheHotspotBetweenTheRoomsLists()
    {
        TwoScenes(1);
        Set("HotspotObj.inputRotationY", 45);
        Call("HotspotObj.OnUpdateRotation");
        string[] lists = { "roomButton", "roomInfo", "imageSlidePopup", "videoSlidePopup" };
        string[] titles = { "New Room (Navigation)", "Text Popup", "Image Popup", "Video Popup" };
        // Types run in the order 1, 2, 3, 0, so the loop ends back on navigation. Each pass
        // expects the hotspot in exactly one list; for type 1 the counts read "0 1 0 0". It must
        // also keep its 45° Y rotation, its type title and the sprite numbered type + 1.
        foreach (int type in new[] { 1, 2, 3, 0 })
        {
            Retype("HotspotObj", type);
            Assert.Equal(string.Join(" ", Array.ConvertAll(lists, l => l == lists[type] ? 1 : 0)), Play.Shows(Array.ConvertAll(lists, l => Room + l + ".Count")));
            Assert.Contains("\"y\":45.0", Play.Show(Room + lists[type] + ".0"));
            Assert.Equal(titles[type], Play.Show("HotspotObj.textName"));
            Assert.StartsWith("sprite img" + (type + 1), Play.Show("HotspotButton.image"));
        }

        // A second hotspot becomes a text popup, the other scene gets a hotspot, and then hotspot
        // #0 of this scene becomes an image popup. The expected counts are roomButton 0, roomInfo
        // 1 and imageSlidePopup 1, with #1 still titled Text Popup.
        Call("HotspotComponentHandler.AddNewHotspot");
        Retype("HotspotObj#1", 1);
        Call("SceneThumbnail#0.SelectScenario");
        Call("HotspotComponentHandler.AddNewHotspot");
        Call("SceneThumbnail#1.SelectScenario");
        Retype("HotspotObj#0", 2);
        Assert.Equal("0 1 1 Text Popup", Play.Shows(Room + "roomButton.Count", Room + "roomInfo.Count", Room + "imageSlidePopup.Count", "HotspotObj#1.textName"));
    }

    [Fact]
    public void OnlyTheSelectedHotspotIsDraggedTowardThePointer()
    {
        TwoScenes(2);
        // Starting a drag shows the degree guide, which is expected to have 54 children.
        Call("HotspotButton#1.OnButtonStartDrag");
        Assert.Equal("shown 54", Play.Shows("MainManager.degreeGuide", "DegreeGuide.transform.childCount"));
        // Moving the pointer from y 540 to y 1020 at the center column is expected to give a
        // rotation X of −30, rounded to two places.
        Play.Do("mouse 960 1020");
        Call("HotspotButton#1.OnButtonDrag");
        Assert.Equal(-30, Math.Round(double.Parse(Play.Show("HotspotObj#1.inputRotationX")), 2));
        // The input field and the stored buttonRotation.x must hold the same value after a drag.
        Assert.Equal(Play.Show("HotspotObj#1.inputRotationX"), Play.Show(Room + "roomButton.1.buttonRotation.x"));
        Call("HotspotButton#1.OnButtonEndDrag");
        Assert.Equal("hidden", Play.Show("MainManager.degreeGuide"));

        // Hotspot #1 was added last and stays selected, so the drag calls on #0 leave it at zero
        // angles.
        Call("HotspotButton#0.OnButtonStartDrag");
        Call("HotspotButton#0.OnButtonDrag");
        Assert.Contains("local angles (0.00, 0.00, 0.00)", Play.Show("HotspotButton#0.transform"));
    }

    [Fact]
    public void TextPopupPreviewsSavesOrKeepsTheOldText()
    {
        const string popup = "ConfigRoomInfoPopup.";
        TwoScenes(1);
        Retype("HotspotObj", 1);
        Call("HotspotObj.ConfigurePopup");
        Set(popup + "input_Title", "Lobby");
        Set(popup + "input_Info", new string('a', 200));
        // OnTextFieldEdit only updates the preview. Two hundred characters of info are expected to
        // size the canvas to 600 by 140.
        Call(popup + "OnTextFieldEdit");
        Assert.StartsWith("Lobby size (600.00, 140.00)", Play.Shows(popup + "configureRoomInfo.textTitle", popup + "configureRoomInfo.canvasInfo.transform"));
        // Closing without saving keeps the stored title null.
        Call(popup + "CloseConfigure");
        Assert.Equal("null", Play.Show(Room + "roomInfo.0.title"));

        Call("HotspotObj.ConfigurePopup");
        Set(popup + "input_Title", "Lobby");
        Set(popup + "input_Info", "Welcome");
        // Saving hides the editor, stores the title and info, and renames the hotspot "Lobby (Text
        // Popup)".
        Call(popup + "OnSave");
        Assert.Equal("hidden Lobby Welcome Lobby (Text Popup)", Play.Shows(popup + "configureTextPopup", Room + "roomInfo.0.title", Room + "roomInfo.0.info", "HotspotObj.textName"));
    }

    [Fact]
    public void ImagePopupEditsNumberedSlides()
    {
        const string popup = "ConfigImagePopup.", preview = popup + "configureImage.";
        TwoScenes(1);
        Retype("HotspotObj", 2);
        Call("HotspotObj.ConfigurePopup");
        string big = Path.Combine(Play.Folder("media"), "big.png");
        // The file holds 1,100,000 zero bytes, over the 1 MB limit, so adding it must show the
        // size message.
        File.WriteAllBytes(big, new byte[1100000]);
        Play.Choose(big, "call ConfigImagePopup.AddImage");
        Assert.Equal("Max file size is 1MB", Play.Show("MessageHandler.messageText"));
        // The space in "my pic.png" is dropped from the stored name ("mypic.png"), and the preview
        // takes the image's 40 by 20 size.
        Play.Choose(Play.Image("my pic.png", 40, 20), "call ConfigImagePopup.AddImage");
        Assert.Equal("mypic.png 40x20", Play.Shows(popup + "input_ImageUrl", preview + "image"));
        Set(popup + "input_Caption", new string('c', 100));
        Call(popup + "OnCaptionFieldEdit");
        Set(popup + "input_Title", "Gallery");
        Call(popup + "OnTitleFieldEdit");
        // A 100-character caption is expected to size the caption rect to 520 by 34.
        Assert.StartsWith("Gallery size (520.00, 34.00)", Play.Shows(preview + "title", preview + "caption.rectTransform"));

        Call(popup + "AddNewSlide");
        Call(popup + "AddNewSlide");
        // Two added slides make three. The third is current, with its number background shown, the
        // next button hidden and the previous button shown.
        Assert.Equal("3 shown hidden shown", Play.Shows("SlideNumber#2.text", "SlideNumber#2.background", preview + "buttonNext", preview + "buttonPrev"));
        // On the middle slide both arrows are shown.
        Call("SlideNumber#1.OnClickInvoke");
        Assert.Equal("shown shown", Play.Shows(preview + "buttonNext", preview + "buttonPrev"));
        // Three deletions leave one slide numbered 1 and no second number.
        for (int i = 0; i < 3; i++) Call(popup + "DeleteCurrentSlide");
        Assert.StartsWith("1 Exception", Play.Shows("SlideNumber.text", "SlideNumber#1"));

        // The stored slides stay empty until OnSave, which then writes one slide, the title, and
        // the renamed hotspot.
        Assert.Equal("[]", Play.Show(Room + "imageSlidePopup.0.content.slides"));
        Call(popup + "OnSave");
        Assert.Equal("Gallery 1 Gallery (Image Popup)", Play.Shows(Room + "imageSlidePopup.0.content.title", Room + "imageSlidePopup.0.content.slides.Count", "HotspotObj.textName"));
    }

    [Fact]
    public void VideoPopupLooksUpTheYoutubeIdOnTheVideoService()
    {
        const string popup = "ConfigVideoPopup.";
        // The stub server serves videos from its own folder. abc123.mp4 is a real one-second clip
        // at 128 by 96, and bad.mp4 is plain text. VIDEO_API_URL is set before the scene starts.
        using (var server = new Server())
        {
            Play.Ffmpeg(Path.Combine(server.Videos, "abc123.mp4"), "-f lavfi -i testsrc=s=128x96:d=1 -pix_fmt yuv420p");
            File.WriteAllText(Path.Combine(server.Videos, "bad.mp4"), "not a video");
            Environment.SetEnvironmentVariable("VIDEO_API_URL", server.Url);
            TwoScenes(1);
            Retype("HotspotObj", 3);
            Call("HotspotObj.ConfigurePopup");
            // A URL that is not from YouTube shows a message and clears the field. The ids zzz (no
            // file) and bad (unreadable file) show "Cannot load video" and disable saving. The
            // last URL must yield abc123 even with the extra t parameter.
            foreach (string url in new[] { "https://example.com/abc123", "https://youtu.be/zzz", "https://youtu.be/bad", "https://www.youtube.com/watch?v=abc123&t=10s" })
            {
                Set(popup + "input_VideoUrl", url);
                Call(popup + "OnVideoUrlFieldEdit");
                if (url.Contains("example")) Assert.Equal("Youtube URL is invalid ", Play.Shows("MessageHandler.messageText", popup + "input_VideoUrl"));
                if (url.Contains("zzz") || url.Contains("bad")) Assert.Equal("Cannot load video false", Play.Shows(popup + "configureVideo.message", popup + "buttonSave.interactable"));
            }
            Assert.Equal(server.Url + "/videos/abc123.mp4, playing", Play.Show(popup + "configureVideo.videoPlayer"));
            // The aspect ratio comes from the 128 by 96 clip: 128 / 96 ≈ 1.333333.
            Assert.Equal(" true 1.333333", Play.Shows(popup + "configureVideo.message", popup + "buttonSave.interactable", popup + "configureVideo.aspectRatio.aspectRatio"));
            Call(popup + "OnSave");
            Assert.Equal("abc123", Play.Show(Room + "videoSlidePopup.0.content.slides.0.videoId"));
        }
    }

    [Fact]
    public void PreviewFollowsNavigationAndOpensPopups()
    {
        const string button = "HotspotButton#1.";
        // Scene two gets two hotspots, and #1 becomes a text popup. Scene one gets an audio clip
        // and a hotspot navigating to scene two. The edit camera rect is kept for comparison after
        // leaving preview.
        TwoScenes(2);
        Retype("HotspotObj#1", 1);
        Call("SceneThumbnail#0.SelectScenario");
        Call("SceneComponentHandler.AddAudio");
        Play.Choose(Play.Ffmpeg(Path.Combine(Play.Folder("media"), "tone.mp3"), "-f lavfi -i sine=duration=1"), "call AudioLibraryHandler.UploadNewAudio");
        Call("AudioLibraryObj.OnSelect");
        Call("AudioLibraryHandler.OnChoose");
        Call("HotspotComponentHandler.AddNewHotspot");
        Set("HotspotObj.dropdownClickNavigation", 1);
        Call("HotspotObj.OnDropdownClickNavigationEdit");
        string editRect = Play.Show("Camera.rect");

        Call("MainManager.PreviewProject");
        // Preview shows its own overlay, hides the editor overlay and gives the camera the full
        // screen.
        Assert.Equal("shown hidden {\"x\":0.0,\"y\":0.0,\"width\":1.0,\"height\":1.0}", Play.Shows("PreviewHandler.overlay", "MainHandler.overlay", "Camera.rect"));
        // The first scene's only hotspot navigates to scene two. There, #1 opens its text popup,
        // which hides the button canvas until ClosePopUp shows it again.
        Call("HotspotButton.OnSelectHotspotButton");
        Call(button + "OnSelectHotspotButton");
        Assert.Equal("shown hidden", Play.Shows(button + "configureRoomInfo.canvasInfo", button + "canvasButton"));
        Call(button + "ClosePopUp configureRoomInfo.canvasInfo");
        Assert.Equal("hidden shown", Play.Shows(button + "configureRoomInfo.canvasInfo", button + "canvasButton"));

        Call(button + "OnSelectHotspotButton");
        // Hotspot #0 of scene two leads back to New Room, whose audio clip is expected to be
        // playing.
        Call("HotspotButton#0.OnSelectHotspotButton");
        Assert.Equal("New Room [mp3 (1.0 s), playing]", Play.Shows(Room + "roomName", "SceneComponentHandler.audioSourceList"));
        Call("HotspotButton.OnSelectHotspotButton");
        // Back on scene two, both buttons are expected visible even though #1's popup was opened
        // before leaving.
        Assert.Equal("shown shown", Play.Shows("HotspotButton#0.canvasButton", button + "canvasButton"));

        // Escape ends the preview: the editor overlay returns, the audio source holds no clip and
        // the camera rect is restored.
        Play.Do("key Escape");
        Assert.Equal("shown [no clip] " + editRect, Play.Shows("MainHandler.overlay", "SceneComponentHandler.audioSourceList", "Camera.rect"));
    }

    [Fact]
    public void DraggingTurnsTheViewAndTheWheelZooms()
    {
        TwoScenes(0);
        // Dragging 300 px to the left is expected to turn the camera parent to 30°.
        Drag(-300, 0, 1);
        Assert.Equal("30", Play.Show("SvrCameraHandler.vrCamParentRot"));
        // Twenty 50 px steps are expected to stop at a pitch of 80°. Forty steps back stop at
        // 280°, which local angles report for −80°.
        Drag(0, 50, 20);
        Assert.Contains("local angles (80.00, 0.00, 0.00)", Play.Show("Camera.transform"));
        Drag(0, -50, 40);
        Assert.Contains("local angles (280.00, 0.00, 0.00)", Play.Show("Camera.transform"));
        // Scrolling 3 is expected to give a field of view of 40, and scrolling −10 a field of view
        // of 90.
        Play.Do("scroll 3");
        Assert.Equal("40", Play.Show("Camera.fieldOfView"));
        Play.Do("scroll -10");
        Assert.Equal("90", Play.Show("Camera.fieldOfView"));
    }

    [Fact]
    public void HelpTipShowsAtTheHoveredInfoButton()
    {
        TwoScenes(1);
        string[] owners = { "HotspotObj", "SceneComponentHandler", "AddSceneThumbnail", "PublishPopupHandler" };
        foreach (string owner in owners)
        {
            // Each ActiveInfo(true) must show only that owner's entry in objList and move the tip
            // to that owner's info button.
            Call(owner + ".ActiveInfo true");
            Assert.Equal("[" + string.Join(", ", Array.ConvertAll(owners, o => o == owner ? "shown" : "hidden")) + "]", Play.Show("RotateHelp.objList"));
            Assert.Equal(Play.Show(owner + ".buttonInfo.transform.position"), Play.Show("RotateHelp.transform.position"));
        }
        // After the loop, the tip sits at the last owner's button, so it differs from the scene
        // handler's button.
        Assert.NotEqual(Play.Show("SceneComponentHandler.buttonInfo.transform.position"), Play.Show("RotateHelp.transform.position"));
        Call("PublishPopupHandler.ActiveInfo false");
        Assert.Equal("[hidden, hidden, hidden, hidden]", Play.Show("RotateHelp.objList"));
    }
}
