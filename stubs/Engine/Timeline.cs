// Stand-in for Unity's Timeline and Playables (UnityEngine.Timeline, UnityEngine.Playables): tracks hold clips,
// a clip holds its asset; a graph makes script playables; exposed references give their default. Nothing plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public interface IExposedPropertyTable { }

    /// <summary>A reference to a scene object that an asset keeps; with no director's table here it gives its default.</summary>
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver) { return defaultValue as T; }
    }
}

namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour { }

    public class PlayableBehaviour : IPlayableBehaviour { }

    public abstract class PlayableAsset : ScriptableObject { }

    /// <summary>The graph that owns the playables; no scene's director gives it a table of exposed references.</summary>
    public struct PlayableGraph
    {
        public IExposedPropertyTable GetResolver() { return null; }
    }

    public struct Playable
    {
        internal object behaviour;
        internal int inputCount;
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private Playable playable;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return new ScriptPlayable<T> { playable = new Playable { behaviour = new T(), inputCount = inputCount } };
        }

        public void SetInputCount(int value) { playable.inputCount = value; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return playable.playable; }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaTypeAttribute : Attribute
    {
        public readonly TimelineAsset.MediaType m_MediaType;
        public TrackMediaTypeAttribute(TimelineAsset.MediaType mt) { m_MediaType = mt; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public readonly Color color;
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    public class TimelineAsset : PlayableAsset
    {
        public enum MediaType { Animation, Audio, Texture, Video, Script, Hybrid, Group }
    }

    public class TimelineClip
    {
        public Object asset { get; set; }
        public string displayName { get; set; }
    }

    /// <summary>A track of clips; the track's mixer plays them.</summary>
    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() { return clips; }

        /// <summary>A clip whose asset is a new T, at the end of the track.</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, new()
        {
            var clip = new TimelineClip { asset = new T(), displayName = typeof(T).Name };
            clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return new Playable { inputCount = inputCount };
        }
    }
}
