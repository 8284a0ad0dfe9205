// Stand-in for the Unity engine's sound (UnityEngine): sources keep their values and play state; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Stays playing until Stop or Pause; in Unity, a non-looping clip stops when it ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }

        public void Play(ulong delay) { Play(); }

        public void PlayOneShot(AudioClip oneShot) { }

        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }

        public void Stop() { isPlaying = false; }

        public void Pause() { isPlaying = false; }
    }
}
