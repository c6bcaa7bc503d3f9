// Stand-in for the Unity engine (UnityEngine.Video): VideoPlayer and VideoClip. Nothing is shown; a video just lasts its clip's length.
namespace UnityEngine.Video
{
    /// <summary>A blank clip of <see cref="DefaultLength"/> seconds.</summary>
    public sealed class VideoClip : Object
    {
        public const double DefaultLength = 3.0;
        VideoClip() { }
        public double length => DefaultLength;
    }

    /// <summary>Plays for its clip's length (<see cref="VideoClip.DefaultLength"/> without a clip), then stops and raises
    /// loopPointReached.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public bool isPlaying { get; private set; }
        double time;

        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        internal override void OnEngineFrame()
        {
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime;
            double length = clip != null ? clip.length : VideoClip.DefaultLength;
            if (time < length) return;
            isPlaying = false;
            time = 0;
            loopPointReached?.Invoke(this);
        }
    }
}
