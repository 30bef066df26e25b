// Stand-in for the Unity engine (not rebuilt here): the video player; nothing is decoded, Debian's
// ffprobe reads the frame size of the URL.
using System.Diagnostics;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public string url = "";
        public ushort controlledAudioTrackCount;
        public RenderTexture targetTexture;
        public long frame = -1;
        [SerializeField] bool m_IsPlaying, m_IsPrepared;
        Texture2D m_Texture;

        public bool isPlaying => m_IsPlaying;
        public bool isPrepared => m_IsPrepared;
        public Texture texture => m_Texture;
        /// <summary>
        /// Always 0 here; Unity reports the number of frames of the prepared video.
        /// </summary>
        public ulong frameCount => 0;

        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event ErrorEventHandler errorReceived;

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        /// <summary>
        /// Prepares at once on the calling thread, while Unity prepares asynchronously, so there
        /// isPrepared turns true only some frames later.
        /// </summary>
        public void Prepare()
        {
            var startInfo = new ProcessStartInfo("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height -of csv=s=x:p=0 \"" + url.Replace('\\', Path.DirectorySeparatorChar) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(startInfo))
            {
                string[] size = process.StandardOutput.ReadToEnd().Trim().Split('x');
                process.WaitForExit();
                if (process.ExitCode != 0 || size.Length != 2)
                {
                    errorReceived?.Invoke(this, "Cannot read " + url);
                    return;
                }
                m_Texture = new Texture2D(int.Parse(size[0]), int.Parse(size[1])) { name = url };
                m_IsPrepared = true;
            }
        }

        public void Play()
        {
            if (!m_IsPrepared) Prepare();
            m_IsPlaying = m_IsPrepared;
        }

        public void Stop()
        {
            m_IsPlaying = m_IsPrepared = false;
            m_Texture = null;
            frame = -1;
        }

        internal override string Show() => $"{url}, {(m_IsPlaying ? "playing" : "not playing")}";
    }
}
