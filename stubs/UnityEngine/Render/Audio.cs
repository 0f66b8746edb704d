// Stand-in for the Unity engine (UnityEngine): audio sources and clips, state only (no sound). Not Unity's code; only what the game's scripts call.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_length;
        public float length => m_length;

        internal AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        // For the host and tests: the last clip started by any source or PlayClipAtPoint.
        public static AudioClip LastPlayedClip;

        public void Play()
        {
            if (clip) LastPlayedClip = clip;
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip) LastPlayedClip = clip;
        }

        // As Unity: a temporary "One shot audio" object playing the clip there, removed when the clip ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (!clip) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length);
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
