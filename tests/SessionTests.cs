/*
 * Checks that the settings file and the VR data survive a write and read round trip, that logout
 * clears only the token, and that mp3 decoding gives the real length. Each test changes
 * SessionHandler state, writes it, clears it in memory and reads it back.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SessionTests
{
    [Fact]
    public void SettingsRoundTripAndLogoutLeavesAnEmptyToken()
    {
        Play.Start();
        var session = SessionHandler.Instance;
        session.RememberMe = true;
        session.UserLastLogin = "alice";
        session.CurrentUserData = new UserData { user = "alice", name = "Alice", token = "t1" };
        session.RecentProjectList.Add(new RecentProject("Tour", "/tmp/tours/Tour"));
        session.WriteSettingData();

        session.RecentProjectList.Clear();
        session.CurrentUserData = null;
        session.ReadSettingData();
        Assert.Equal("t1", session.CurrentUserData.token);
        // Reading back turns the stored forward slashes into backslashes.
        Assert.Equal("\\tmp\\tours\\Tour", session.RecentProjectList[0].projectPath);

        // Logout empties the token, while remember-me, the last login and the recent projects
        // stay.
        session.Logout();
        session.ReadSettingData();
        Assert.Equal("", session.CurrentUserData.token);
        Assert.True(session.RememberMe);
        Assert.Equal("alice", session.UserLastLogin);
        Assert.Single(session.RecentProjectList);
    }

    [Fact]
    public void VrDataRoundTripKeepsNestedRoomsAndVectors()
    {
        Play.StartMain();
        Play.NewProject();
        var session = SessionHandler.Instance;
        var room = new VrData.RoomComponent { roomName = "Hall", roomTexture = "1.png", roomRotation = new Vector3(0, 45, 0) };
        // Covers nested lists and Vector3 values inside a room.
        room.roomButton.Add(new VrData.RoomButton { roomTargetIndex = 1, buttonRotation = new Vector3(-10, 20, 0) });
        var popup = new VrData.ImageSlidePopup();
        popup.content.slides.Add(new VrData.ImageSlide { caption = "Door", imgUrl = "/images/door.png" });
        room.imageSlidePopup.Add(popup);
        session.VrDataRoomList.Add(room);
        session.WriteVrData();

        session.VrDataRoomList.Clear();
        session.ReadVrData();
        var read = Assert.Single(session.VrDataRoomList);
        Assert.Equal(45, read.roomRotation.y);
        Assert.Equal(new Vector3(-10, 20, 0), read.roomButton[0].buttonRotation);
        // The icon is never set here, yet it reads back as icon-1.png.
        Assert.Equal("icon-1.png", read.roomButton[0].icon);
        Assert.Equal("Door", read.imageSlidePopup[0].content.slides[0].caption);
        // Reading the VR data also refreshes the scenario name list in VrDataHandler.
        Assert.Equal(new[] { "Hall" }, VrDataHandler.Instance.scenarioNameList);
    }

    [Fact]
    public void Mp3DecodesToItsRealDuration()
    {
        string mp3 = Play.Ffmpeg(Path.Combine(Play.Folder("audio"), "tone.mp3"), "-f lavfi -i sine=frequency=440:duration=2");
        AudioClip clip = NAudioPlayer.FromMp3Data(File.ReadAllBytes(mp3));
        // The range allows a little slack around the 2-second tone generated by ffmpeg.
        Assert.InRange(clip.length, 1.95f, 2.1f);
    }
}
