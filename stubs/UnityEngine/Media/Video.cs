// Stand-in for the Unity engine (not rebuilt here): the video player; nothing is decoded.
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
        public ulong frameCount => 0;

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        public void Prepare()
        {
            m_Texture = new Texture2D(1920, 1080) { name = url };
            m_IsPrepared = true;
        }

        public void Play()
        {
            if (!m_IsPrepared) Prepare();
            m_IsPlaying = true;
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
