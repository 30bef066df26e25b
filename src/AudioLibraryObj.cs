/*
 * One row of the audio library list, showing a clip's name and length. The name label doubles as
 * the file name passed back for delete and choose. Selecting the row highlights it and reports it
 * to the library handler, which deselects the previous row.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioLibraryObj : MonoBehaviour
{
    [SerializeField] private Text text_Name = null;
    [SerializeField] private Text text_Time = null;
    [SerializeField] private Image background = null;
    [SerializeField] private Color selectedColor = default;

    public void InitObj(AudioLibraryHandler.AudioFile audioFile)
    {
        text_Name.text = audioFile.fileName;
        text_Time.text = TimeFloatToString(audioFile.clip.length);
    }

    public void DeleteAudio()
    {
        // Passes the displayed name, so the label must hold the exact file name for deletion to
        // find the file.
        AudioLibraryHandler.Instance.ConfirmDeleteAudioByFileName(text_Name.text);
    }

    public string GetAudioFileName()
    {
        return text_Name.text;
    }

    public void OnSelect()
    {
        background.color = selectedColor;
        AudioLibraryHandler.Instance.OnAudioLibrarySelected(this);
    }

    public void OnDeselect()
    {
        background.color = Color.clear;
    }

    private string TimeFloatToString(float time)
    {
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);
        string timeText = string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        return timeText;
    }
}
