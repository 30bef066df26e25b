/*
 * Presents one room audio entry with its name, volume, loop toggle and a play, pause and seek
 * control backed by an AudioSource. InitObj looks the entry's url up in the audio library cache.
 * If no clip matches, only the empty panel is shown and the rest of the setup is skipped. Volume
 * and loop edits are written straight into the shared room audio object. During playback, Update
 * keeps the slider and time text in step unless the user is holding the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioComponentObj : MonoBehaviour
{
    [SerializeField] private GameObject availablePanel = null;
    [SerializeField] private GameObject nonePanel = null;

    [SerializeField] private Text text_Name = null;
    [SerializeField] private InputField input_Volume = null;
    [SerializeField] private Toggle toggle_IsLoop = null;

    [SerializeField] private Text text_Time = null;
    [SerializeField] private Image image_State = null;
    [SerializeField] private Sprite spritePlay = null;
    [SerializeField] private Sprite spritePause = null;
    [SerializeField] private Slider slider = null;
    [SerializeField] private AudioSource audioSource = null;

    private VrData.RoomAudio roomAudio;
    private AudioLibraryHandler.AudioFile audioFile;

    private float clipLength;
    private string clipLengthString;
    private bool isSliderClicked;

    /// <summary>
    /// Must run before the other handlers, since they read roomAudio and audioSource.clip as set
    /// here.
    /// </summary>
    public void InitObj(VrData.RoomAudio _roomAudio)
    {
        roomAudio = _roomAudio;

        // check target audio file
        audioFile = AudioLibraryHandler.Instance.GetAudioFileByName(roomAudio.url);
        bool isAudioFileExist = (audioFile != null);
        availablePanel.SetActive(isAudioFileExist);
        nonePanel.SetActive(!isAudioFileExist);

        isSliderClicked = false;

        // check and set all audio parameter
        if (!isAudioFileExist)
        {
            return;
        }

        text_Name.text = audioFile.fileName;
        input_Volume.text = roomAudio.volume.ToString();
        toggle_IsLoop.isOn = roomAudio.isLoop;

        audioSource.clip = audioFile.clip;
        // Stored volume is on a 0–100 scale; dividing by 100 maps it to AudioSource's 0–1 range,
        // so 75 becomes 0.75.
        audioSource.volume = roomAudio.volume / 100f;
        clipLength = audioSource.clip.length;
        clipLengthString = TimeFloatToString(clipLength);
        // Rewinds and shows the play icon, so a reused object never starts mid-clip.
        StopAudio();

        UpdateSliderAndTime();
    }

    public void Update()
    {
        if(audioSource.isPlaying)
        {
            UpdateSliderAndTime();
        }
    }

    public void OnLoopToggle(bool isTrue)
    {
        roomAudio.isLoop = isTrue;
    }

    public void OnVolumeChange()
    {
        // If parsing fails, TryParse writes 0 into roomAudio.volume, so unreadable input mutes the
        // clip.
        float.TryParse(input_Volume.text, out roomAudio.volume);
        audioSource.volume = roomAudio.volume / 100f;
    }

    public void OnSliderClicked(bool isClicked)
    {
        // While true, UpdateSliderAndTime leaves the slider alone so the user's drag is not
        // overwritten each frame.
        isSliderClicked = isClicked;
    }

    public void OnSliderRelease()
    {
        // The slider holds a 0–1 fraction; 0.5 on a 90-second clip seeks to 45 seconds.
        audioSource.time = slider.value * audioSource.clip.length;
    }

    private void UpdateSliderAndTime()
    {
        if (!isSliderClicked)
        {
            slider.value = audioSource.time / audioSource.clip.length;
        }
        text_Time.text = TimeFloatToString(audioSource.time) + " / " + clipLengthString;
    }

    public void OnButtonStateClicked()
    {
        if (audioSource.isPlaying)
        {
            PauseAudio();
        }
        else
        {
            PlayAudio();
        }
    }

    private void PlayAudio()
    {
        audioSource.Play();
        image_State.sprite = spritePause;
    }

    private void PauseAudio()
    {
        audioSource.Pause();
        image_State.sprite = spritePlay;
    }

    public void StopAudio()
    {
        // Time is zeroed as well as stopped, so the next Play starts from the beginning.
        audioSource.time = 0;
        audioSource.Stop();
        image_State.sprite = spritePlay;
    }

    public void RemoveAudio()
    {
        // Playback stops first so the clip does not keep sounding after its entry is removed.
        StopAudio();
        SceneComponentHandler.Instance.RemoveAudio(roomAudio.url);
    }

    private string TimeFloatToString(float time)
    {
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);
        // Minutes come from TotalMinutes, so clips past an hour keep counting minutes: 3725
        // seconds gives 62:05.
        string timeText = string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        return timeText;
    }
}
