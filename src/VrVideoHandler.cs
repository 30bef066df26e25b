/*
 * Plays videos from a URL through one VideoPlayer, with a single static Instance set up the same
 * way as FileManager's.
 */
using UnityEngine;
using UnityEngine.Video;

public class VrVideoHandler : MonoBehaviour
{
    public VideoPlayer vidPlayer;
    public static VrVideoHandler Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayVid(string url)
    {
        vidPlayer.source = VideoSource.Url;

        vidPlayer.url = url;
        // Only audio track 0 is controlled, and it is routed to the AudioSource that GetComponent
        // finds on this GameObject.
        vidPlayer.controlledAudioTrackCount = 1;
        vidPlayer.EnableAudioTrack(0, true);
        vidPlayer.SetTargetAudioSource(0, GetComponent<AudioSource>());
        vidPlayer.Play();
    }

    public void StopVid()
    {
        // Stop is called only while a video is playing.
        if(vidPlayer.isPlaying)
            vidPlayer.Stop();
    }

    void CheckOver()
    {
        long frame = vidPlayer.frame;
        // frameCount is unsigned, so it is converted to long for the comparison. A count above
        // long.MaxValue would throw OverflowException.
        long frameCount = System.Convert.ToInt64(vidPlayer.frameCount);
        if (frame < frameCount)
        {
            print("VIDEO IS PLAYING");
        }
        else
        {
            print("VIDEO IS OVER");
        }
    }
}
