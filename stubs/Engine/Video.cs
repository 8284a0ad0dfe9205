// Stand-in for the Unity engine's video (UnityEngine.Video): the player keeps its state; nothing is played or drawn.
namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public enum VideoSource { VideoClip, Url }

    public class VideoClip : Object
    {
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
        public ulong frameCount { get; set; }
        /// <summary>
        /// Settable here, defaulting to 30; Unity's clip values are read-only, taken from the
        /// imported file.
        /// </summary>
        public double frameRate { get; set; } = 30d;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler started;

        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public bool playOnAwake { get; set; } = true;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }

        public long frame
        {
            get { return (long)(time * (clip != null ? clip.frameRate : 30d)); }
            set { time = value / (clip != null ? clip.frameRate : 30d); }
        }

        /// <summary>
        /// Finishes at once, raising prepareCompleted before returning; Unity prepares
        /// asynchronously and raises it later.
        /// </summary>
        public void Prepare()
        {
            if (isPrepared)
                return;
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            Prepare();
            if (isPlaying)
                return;
            isPlaying = true;
            isPaused = false;
            started?.Invoke(this);
        }

        public void Pause()
        {
            isPlaying = false;
            isPaused = true;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
            isPrepared = false;
            time = 0d;
        }
    }
}
