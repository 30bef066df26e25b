// Stand-in for the Unity engine (not rebuilt here): audio clips and sources; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Frequency = 44100;

        internal AudioClip() { }

        public float length => (float)m_Samples / m_Frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };

        /// <summary>
        /// Samples are not stored; only the arguments are checked, whereas Unity copies them into
        /// the clip.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples) => data != null && offsetSamples >= 0 && offsetSamples < m_Samples;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float time;
        [SerializeField] bool m_IsPlaying;
        internal AudioClip lastOneShot;

        public bool isPlaying => m_IsPlaying;

        public void Play() => m_IsPlaying = clip;
        public void Pause() => m_IsPlaying = false;

        public void Stop()
        {
            m_IsPlaying = false;
            time = 0;
        }

        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;

        void Update()
        {
            if (!m_IsPlaying) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else Stop();
        }

        internal override string Show() =>
            clip ? $"{clip.name} ({clip.length:F1} s), {(m_IsPlaying ? "playing" : "not playing")}" : "no clip";
    }
}
