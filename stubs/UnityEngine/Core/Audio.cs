// Stand-in for Unity's audio objects: a clip keeps its name and length; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's AudioSource: it keeps what is set and what was played; nothing is heard.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        private bool m_Playing;
        private float m_StartTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }

        /// <summary>The clip last started with PlayOneShot (what was heard last).</summary>
        public AudioClip lastOneShot { get; private set; }

        public bool isPlaying
            => m_Playing && (loop || m_Clip == null || m_Clip.length <= 0f || Time.time - m_StartTime < m_Clip.length);

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void Stop() => m_Playing = false;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;

        /// <summary>Plays the clip from a new object at that position, which goes when the clip ends (as Unity's does).</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.Play();
            Destroy(go, clip.length);
        }
    }
}
