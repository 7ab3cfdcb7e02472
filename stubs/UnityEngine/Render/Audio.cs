// Stand-in for UnityEngine.AudioSource, AudioClip and Animator (Unity engine): sound is not played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_Start;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying => m_Playing && clip != null && (loop || clip.length <= 0f || time < clip.length);
        public float time
        {
            get => m_Playing ? Time.time - m_Start : 0f;
            set => m_Start = Time.time - value;
        }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_Start = Time.time;
        }

        public void Stop() => m_Playing = false;
    }

    /// <summary>
    /// Animator has no members here, while Unity's Animator drives animation state and parameters.
    /// </summary>
    public sealed class Animator : Behaviour { }
}
