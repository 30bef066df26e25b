/*
 * Tests the shared interface components through Play's text commands: toast, message, confirmation
 * and progress panels, sound-effect buttons, tabs, the fade coroutine, string encryption, texture
 * scaling, the screenshot key and the debug spheres. Most tests first call Play.StartMain. They
 * then drive the running scene with Play.Do and read it back with Play.Show, so each assertion
 * compares rendered text such as "shown" or "hidden", JSON vectors or color dumps. Steps within
 * one test depend on the ones before them, because the panels and handlers keep their state
 * between commands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Twenty repeated "a folder" segments make a message long enough to need more lines than the
    /// short ones; the progress panel is expected at height 180, where a one-line message gives 60
    /// and the back-to-main question gives 120.
    /// </summary>
    static readonly string LongMessage = "Initializing /" + string.Join("/", Enumerable.Repeat("a folder", 20)) + ".jpg";

    [Fact]
    public void FeedbackBoxesShowTheirMessageAndGrowWithItsLines()
    {
        Play.StartMain();
        Play.Do("call ProjectHandler.OpenNewProject");
        Play.Do("call ProjectHandler.CreateProject");
        // No title was set after OpenNewProject, so CreateProject raises the error toast; the next
        // two checks expect the false sprite and a red panel.
        Assert.Equal("Project title cannot be empty", Play.Show("ToastMessageHandler.messageText"));
        Assert.StartsWith("sprite spriteFalse,", Play.Show("ToastMessageHandler.imageIcon"));
        Assert.Contains("RGBA(1.000, 0.000, 0.000", Play.Show("ToastMessageHandler.imagePanel"));
        // Passing true switches the same toast to its success look: the correct sprite and the
        // green color checked below.
        Play.Do("call ToastMessageHandler.ActiveToastMessage Done true");
        Assert.StartsWith("sprite spriteCorrect,", Play.Show("ToastMessageHandler.imageIcon"));
        Assert.Contains("RGBA(0.200, 0.700, 0.300", Play.Show("ToastMessageHandler.imagePanel"));

        // Time.time is read before copying so that the check below covers the toast's whole life:
        // it must be seen shown, then hidden, with 2 to 2.1 seconds of game time passing in
        // between.
        float start = Time.time;
        ((TourUrl)Player.Find("TourUrl")).CopyUrl();
        Assert.Equal("shown", Play.Show("ToastMessageHandler.panel"));
        Assert.Equal("hidden", Play.Show("ToastMessageHandler.panel"));
        Assert.InRange(Time.time - start, 2f, 2.1f);

        bool closed = false;
        // The closure sets closed, so the test can prove the callback given to ActivePanel runs
        // when the panel is closed.
        MessageHandler.Instance.ActivePanel("Audio already exist!", () => closed = true);
        Assert.Equal("Audio already exist!", Play.Show("MessageHandler.messageText"));
        // A one-line message leaves the panel at its base size of 600 by 60.
        Assert.Equal("{\"x\":600.0,\"y\":60.0}", Play.Show("MessageHandler.messageRect.sizeDelta"));
        Play.Do("call MessageHandler.Close");
        Assert.True(closed);
        Assert.Equal("hidden", Play.Show("MessageHandler.overlay"));

        Play.Do("call MainManager.ConfirmBackToMain");
        Assert.Equal("{\"x\":600.0,\"y\":120.0}", Play.Show("ConfirmationHandler.messageRect.sizeDelta"));

        // The message is wrapped in double quotes inside the command string because it contains
        // spaces.
        Play.Do("call ProcessNotifHandler.ActivePanel \"" + LongMessage + "\"");
        Assert.Equal("shown", Play.Show("ProcessNotifHandler.overlay"));
        Assert.Equal("{\"x\":600.0,\"y\":180.0}", Play.Show("ProcessNotifHandler.messageRect.sizeDelta"));
        Play.Do("call ProcessNotifHandler.Done");
        Assert.Equal("hidden", Play.Show("ProcessNotifHandler.overlay"));
    }

    [Fact]
    public void ConfirmationRunsTheActionOfThePressedButtonSwappedWhenAsked()
    {
        Play.StartMain();
        Play.NewProject();
        Play.AddScene(Play.Image("room.jpg"));

        // For scene deletion the confirmation labels are swapped, so the button named yes reads
        // "No". Pressing Yes keeps the single scene (count stays 1), and pressing No deletes it
        // (count 0).
        Play.Do("call SceneComponentHandler.ConfirmSceneDelete");
        Assert.Equal("No", Play.Show("ConfirmationHandler.yesText"));
        Assert.Equal("Yes", Play.Show("ConfirmationHandler.noText"));
        Play.Do("call ConfirmationHandler.Yes");
        Assert.Equal("hidden", Play.Show("ConfirmationHandler.overlay"));
        Assert.Equal("1", Play.Show("SessionHandler.VrDataRoomList.Count"));
        Play.Do("call SceneComponentHandler.ConfirmSceneDelete");
        Play.Do("call ConfirmationHandler.No");
        Assert.Equal("0", Play.Show("SessionHandler.VrDataRoomList.Count"));

        // Going back to the main page uses the normal labels: No stays in the project titled Tour,
        // and Yes returns to the Welcome header.
        Play.Do("call MainManager.ConfirmBackToMain");
        Assert.Equal("Yes", Play.Show("ConfirmationHandler.yesText"));
        Play.Do("call ConfirmationHandler.No");
        Assert.Equal("Tour", Play.Show("MainHandler.text_EditModeHeader"));
        Play.Do("call MainManager.ConfirmBackToMain");
        Play.Do("call ConfirmationHandler.Yes");
        Assert.Equal("Welcome", Play.Show("MainHandler.text_EditModeHeader"));
    }

    [Fact]
    public void ButtonsClickOnlyWhileInteractableAndTabsShowTheSelectedBody()
    {
        Play.StartMain();
        // Pointer events are sent with null event data; each one is expected to play its own clip,
        // and lastOneShot records the latest clip played.
        Play.Do("call ButtonWithFx.OnPointerDown null");
        Assert.Equal("buttonDownClip", Play.Show("AudioHandler.audioSource.lastOneShot"));
        Play.Do("call ButtonWithFx.OnPointerUp null");
        Assert.Equal("buttonUpClip", Play.Show("AudioHandler.audioSource.lastOneShot"));
        ((ButtonWithFx)Player.Find("ButtonWithFx")).interactable = false;
        Play.Do("call ButtonWithFx.OnPointerDown null");
        Assert.Equal("buttonUpClip", Play.Show("AudioHandler.audioSource.lastOneShot"));

        Play.NewProject();
        // A new project opens on the scene tab. Switching to hotspots swaps which body is shown,
        // and the tab colors become opaque white for the selected tab and fully transparent for
        // the other.
        Assert.Equal("shown", Play.Show("MainHandler.sceneComponentTab.body"));
        Assert.Equal("hidden", Play.Show("MainHandler.hotspotComponentTab.body"));
        Play.Do("call MainHandler.OpenHotspotComponent");
        Assert.Equal("hidden", Play.Show("MainHandler.sceneComponentTab.body"));
        Assert.Equal("shown", Play.Show("MainHandler.hotspotComponentTab.body"));
        Assert.Contains("RGBA(0.000, 0.000, 0.000, 0.000)", Play.Show("MainHandler.sceneComponentTab.tab"));
        Assert.Contains("RGBA(1.000, 1.000, 1.000, 1.000)", Play.Show("MainHandler.hotspotComponentTab.tab"));
    }

    [Fact]
    public void FadeRunsTheDoneEventAtFullAlphaAndEndsAtItsTarget()
    {
        Play.StartMain();
        FadeEffect fade = FadeEffect.Instance;
        string log = "";
        // The listener logs the image alpha each time doneEvent fires. The expected log "1;1;1;"
        // means each of the three fades below raises it at alpha 1, even FadeOut and FadeInAndOut,
        // which end at alpha 0.
        fade.doneEvent.AddListener(() => log += fade.rawImage.color.a + ";");

        // Starting the coroutine directly leaves alpha at 0 at first; only after RunUntilIdle does
        // it reach 1.
        fade.StartCoroutine(fade.FadeIn());
        Assert.Equal(0f, fade.rawImage.color.a);
        Player.RunUntilIdle();
        Assert.Equal(1f, fade.rawImage.color.a);
        Play.Do("call FadeEffect.FadeOut");
        Assert.Equal(0f, fade.rawImage.color.a);
        Play.Do("call FadeEffect.FadeInAndOut");
        Assert.Equal(0f, fade.rawImage.color.a);
        Assert.Equal("1;1;1;", log);
        Assert.False(fade.fading);
    }

    [Fact]
    public void CryptoRoundTripsAndGivesNullForNonBase64()
    {
        Play.StartMain();
        // The sample text holds a non-ASCII letter, so the round trip covers more than ASCII.
        string cipher = CryptoHandler.Instance.Encrypt("token: abc ü");
        Assert.NotEqual("token: abc ü", cipher);
        Assert.Equal("token: abc ü", CryptoHandler.Instance.Decrypt(cipher));
        // Input that is not Base64 is expected to decrypt to null rather than throw.
        Assert.Null(CryptoHandler.Instance.Decrypt("not base64!"));
    }

    [Fact]
    public void ScaledMakesANewTextureAndScaleResizesItsOwn()
    {
        var source = new Texture2D(64, 32);
        // scaled must return a new 16 by 8 texture and leave the 64 by 32 source unchanged, while
        // scale below resizes the texture it is given.
        Texture2D copy = TextureScaler.scaled(source, 16, 8);
        Assert.NotSame(source, copy);
        Assert.Equal((16, 8), (copy.width, copy.height));
        Assert.Equal((64, 32), (source.width, source.height));
        TextureScaler.scale(source, 8, 4);
        Assert.Equal((8, 4), (source.width, source.height));
    }

    [Fact]
    public void SpaceSavesNoScreenshotOutsideTheWindowsEditor()
    {
        Play.StartMain();
        string folder = Play.Folder("samples");
        Play.Do("set ScreenshotForSample.folder " + folder);
        // The test expects the folder to stay empty after Space, which is the case its name gives
        // for runs outside the Windows editor.
        Play.Do("key Space");
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public void DebugSpheresFollowThePivotAndThePointer()
    {
        Play.StartMain();
        var helpers = new GameObject("DebugHelpers");
        var coordinates = helpers.AddComponent<CoordinatTesting>();
        coordinates.redSphere = new GameObject("RedSphere").transform;
        coordinates.cylinder = new GameObject("Cylinder").transform;
        coordinates.cylinder.localScale = new Vector3(2, 1, 1);
        coordinates.buttonPivot = new GameObject("ButtonPivot").transform;
        coordinates.buttonPivot.rotation = Quaternion.Euler(30, 0, 0);
        var yellowSphere = new GameObject("YellowSphere").transform;
        // Scenes.Set assigns the yellowSphere field of the new SphereRaycast by name.
        Scenes.Set(helpers.AddComponent<SphereRaycast>(), "yellowSphere", yellowSphere);

        // Console output is captured so the selection message can be checked. It is restored in
        // finally so that a failing command still leaves the console as it was.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Play.Do("mouse 960 540");
        }
        finally
        {
            Console.SetOut(console);
        }
        // expected = 2 × sin 15° / sin 45° ≈ 2 × 0.2588 / 0.7071 ≈ 0.732. With the pivot at +30°
        // the red sphere should sit at y ≈ −0.732, and at −30° at +0.732.
        float expected = 2 * (float)(Math.Sin(Math.PI / 12) / Math.Sin(Math.PI / 4));
        Assert.Equal(-expected, coordinates.redSphere.position.y, 3);
        Assert.Equal(2f, coordinates.redSphere.position.z, 3);
        // With the pointer at the screen center (960, 540), the yellow sphere is expected straight
        // ahead at x 0, z 10.
        Assert.Equal(10f, yellowSphere.position.z, 3);
        Assert.Equal(0f, yellowSphere.position.x, 3);
        Assert.Contains("You selected the Sphere", log.ToString());

        coordinates.buttonPivot.rotation = Quaternion.Euler(-30, 0, 0);
        Play.Do("frames 1");
        Assert.Equal(expected, coordinates.redSphere.position.y, 3);
    }
}
