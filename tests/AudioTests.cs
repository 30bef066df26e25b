/*
 * Exercises the audio library and scene audio components with Play commands, using test files that
 * ffmpeg renders as 3-second 440 Hz sine tones. Each test starts from ProjectWithScene, which
 * opens the main screen, creates a project and adds one scene from an image, so audio can be
 * attached to the selected room. AddToScene follows the user's path: open the library, upload a
 * chosen file, select its entry and confirm. Library entries are found by their shown name, and
 * the tests read "Exception" from Play.Show as the sign that an object or entry is not there.
 */
using System.IO;
using System.Linq;
using Xunit;

public class AudioTests
{
    static string Mp3(string name)
    {
        // The lavfi sine source with duration=3 is why lengths show as 00:03 and "3.0 s" below.
        return Play.Ffmpeg(Path.Combine(Play.Folder("media"), name), "-f lavfi -i sine=frequency=440:duration=3");
    }

    static string ProjectWithScene()
    {
        Play.StartMain();
        string project = Play.NewProject();
        Play.AddScene(Play.Image("a.png"));
        return project;
    }

    static string LibraryItem(string fileName)
    {
        // Only the first five library entries are searched, and First throws if no shown name
        // matches.
        int index = Enumerable.Range(0, 5).First(i => Play.Show($"AudioLibraryObj#{i}.text_Name") == fileName);
        return "AudioLibraryObj#" + index;
    }

    static void AddToScene(string file)
    {
        Play.Do("call SceneComponentHandler.AddAudio");
        Play.Choose(file, "call AudioLibraryHandler.UploadNewAudio");
        // Spaces are stripped from the name because an upload of "my song.mp3" is expected to be
        // listed and stored as "mysong.mp3".
        Play.Do($"call {LibraryItem(Path.GetFileName(file).Replace(" ", ""))}.OnSelect");
        Play.Do("call AudioLibraryHandler.OnChoose");
    }

    [Fact]
    public void LibraryListsUploadsChoosesAndDeletes()
    {
        string project = ProjectWithScene();
        Play.Do("call MainManager.SaveProject");
        // The tone is copied straight into the project's audios folder and the project reopened,
        // so the library must list a file it never uploaded itself.
        File.Copy(Mp3("tone.mp3"), Path.Combine(project, "audios", "tone.mp3"));
        Play.Choose(project, "call ProjectHandler.OpenExistingProject");

        Play.Do("call SceneComponentHandler.AddAudio");
        Assert.Equal("shown", Play.Show("AudioLibraryHandler.audioLibrary"));
        Assert.Equal("00:03", Play.Show(LibraryItem("tone.mp3") + ".text_Time"));

        Play.Choose(Mp3("my song.mp3"), "call AudioLibraryHandler.UploadNewAudio");
        Assert.True(File.Exists(Path.Combine(project, "audios", "mysong.mp3")));
        Assert.Equal("00:03", Play.Show(LibraryItem("mysong.mp3") + ".text_Time"));
        Play.Do($"call {LibraryItem("tone.mp3")}.OnSelect");
        Play.Do("call AudioLibraryHandler.OnChoose");
        // The library is opened again after choosing tone.mp3, so the delete below hits an audio
        // that a scene already uses.
        Play.Do("call SceneComponentHandler.AddAudio");

        Play.Do($"call {LibraryItem("tone.mp3")}.DeleteAudio");
        // Deleting asks first and warns that scenes using the audio will be removed.
        Assert.Equal("Delete tone.mp3?\nAll scene that use this audio will be removed.", Play.Show("ConfirmationHandler.messageText"));
        Play.Do("call ConfirmationHandler.Yes");
        Assert.False(File.Exists(Path.Combine(project, "audios", "tone.mp3")));
        Assert.Equal("mysong.mp3", Play.Show("AudioLibraryObj#0.text_Name"));
        // A second entry is expected to be gone, which shows up as an "Exception" text.
        Assert.StartsWith("Exception", Play.Show("AudioLibraryObj#1.text_Name"));
        // Deleting the library file must also drop it from the room's audio list and remove its
        // scene component.
        Assert.Equal("[]", Play.Show("SceneComponentHandler.selectedRoom.roomAudio"));
        Assert.StartsWith("Exception", Play.Show("AudioComponentObj"));

        Play.Do("call AudioLibraryObj.OnSelect");
        Play.Do("call AudioLibraryHandler.OnChoose");
        Assert.Equal("hidden", Play.Show("AudioLibraryHandler.audioLibrary"));
        Assert.Equal("mysong.mp3", Play.Show("AudioComponentObj.text_Name"));
    }

    [Fact]
    public void SceneAudioIsEditedPlayedSavedAndRemoved()
    {
        string project = ProjectWithScene();
        AddToScene(Mp3("tone.mp3"));
        Assert.Equal("tone.mp3", Play.Show("AudioComponentObj.text_Name"));
        Assert.Equal("00:00 / 00:03", Play.Show("AudioComponentObj.text_Time"));
        Assert.Equal("100", Play.Show("AudioComponentObj.input_Volume"));
        Assert.Equal("true", Play.Show("AudioComponentObj.toggle_IsLoop"));

        Play.Do("set AudioComponentObj.input_Volume 40");
        Play.Do("call AudioComponentObj.OnVolumeChange");
        Play.Do("call AudioComponentObj.OnLoopToggle false");
        // A volume input of 40 is expected to give the audio source 40 / 100 = 0.4.
        Assert.Equal("0.4", Play.Show("AudioComponentObj.audioSource.volume"));
        Play.Do("call MainManager.SaveProject");
        string saved = File.ReadAllText(Path.Combine(project, "vrdata.json"));
        Assert.Contains("\"url\": \"tone.mp3\"", saved);
        // The saved file keeps the 0 to 100 input value (40.0), not the 0.4 given to the source,
        // and stores the url as the bare file name.
        Assert.Contains("\"volume\": 40.0", saved);
        Assert.Contains("\"isLoop\": false", saved);

        Play.Do("call AudioComponentObj.OnButtonStateClicked");
        Play.Do("frames 90");
        Assert.Equal("mp3 (3.0 s), playing", Play.Show("AudioComponentObj.audioSource"));
        // After 90 frames of playback the shown time is expected to read 00:01 of the 3-second
        // tone.
        Assert.Equal("00:01 / 00:03", Play.Show("AudioComponentObj.text_Time"));
        Play.Do("call AudioComponentObj.OnButtonStateClicked");
        Assert.EndsWith("not playing", Play.Show("AudioComponentObj.audioSource"));
        Play.Do("set AudioComponentObj.slider 0.5");
        Play.Do("call AudioComponentObj.OnSliderRelease");
        // Releasing the slider at 0.5 is expected to seek to 0.5 × 3 s = 1.5 s, checked to one
        // decimal place.
        Assert.Equal(1.5f, float.Parse(Play.Show("AudioComponentObj.audioSource.time")), 1);

        // A null result from Play.Do is what the test expects from RemoveAudio, after which the
        // component and the room entry must both be gone.
        Assert.Null(Play.Do("call AudioComponentObj.RemoveAudio"));
        Assert.StartsWith("Exception", Play.Show("AudioComponentObj.text_Name"));
        Assert.Equal("[]", Play.Show("SceneComponentHandler.selectedRoom.roomAudio"));
    }

    [Fact]
    public void PreviewPlaysTheSceneAudioAndEscapeStopsIt()
    {
        ProjectWithScene();
        AddToScene(Mp3("tone.mp3"));
        Play.Do("set AudioComponentObj.input_Volume 40");
        Play.Do("call AudioComponentObj.OnVolumeChange");
        AddToScene(Mp3("two.mp3"));
        // Loop is switched off only on the second component (#1), so the preview checks can tell
        // the two apart.
        Play.Do("call AudioComponentObj#1.OnLoopToggle false");

        Play.Do("call MainManager.PreviewProject");
        // Preview must start one source per scene audio, carrying over each component's volume and
        // loop setting.
        Assert.Equal("[mp3 (3.0 s), playing, mp3 (3.0 s), playing]", Play.Show("SceneComponentHandler.audioSourceList"));
        Assert.Equal("0.4", Play.Show("SceneComponentHandler.audioSourceList.0.volume"));
        Assert.Equal("true", Play.Show("SceneComponentHandler.audioSourceList.0.loop"));
        Assert.Equal("false", Play.Show("SceneComponentHandler.audioSourceList.1.loop"));

        Play.Do("key Escape");
        // Escape must stop the preview and leave both sources with no clip.
        Assert.Equal("[no clip, no clip]", Play.Show("SceneComponentHandler.audioSourceList"));
    }

    [Fact]
    public void NothingChosenTwiceAddedAndGoneFiles()
    {
        string project = ProjectWithScene();
        Play.Do("call SceneComponentHandler.AddAudio");
        // Choosing with nothing selected must leave the library open.
        Play.Do("call AudioLibraryHandler.OnChoose");
        Assert.Equal("shown", Play.Show("AudioLibraryHandler.audioLibrary"));
        Play.Do("call AudioLibraryHandler.CloseLibrary");

        string tone = Mp3("tone.mp3");
        AddToScene(tone);
        AddToScene(tone);
        // Adding the same file a second time is expected to show "Audio already exist!" and keep a
        // single room entry with the defaults volume 100 and loop on.
        Assert.Equal("Audio already exist!", Play.Show("MessageHandler.messageText"));
        Assert.Equal("[{\"url\":\"tone.mp3\",\"volume\":100.0,\"isLoop\":true}]", Play.Show("SceneComponentHandler.selectedRoom.roomAudio"));

        Play.Do("call MainManager.SaveProject");
        // The saved project is reopened after its audio file is deleted, so the component must
        // show its none panel, hide the available one, and still be removable.
        File.Delete(Path.Combine(project, "audios", "tone.mp3"));
        Play.Choose(project, "call ProjectHandler.OpenExistingProject");
        Assert.Equal("shown", Play.Show("AudioComponentObj.nonePanel"));
        Assert.Equal("hidden", Play.Show("AudioComponentObj.availablePanel"));
        Assert.Null(Play.Do("call AudioComponentObj.RemoveAudio"));
        Assert.Equal("[]", Play.Show("SceneComponentHandler.selectedRoom.roomAudio"));
    }
}
