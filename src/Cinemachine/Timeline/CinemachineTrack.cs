using System;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace Cinemachine.Timeline
{
    /// <summary>
    /// Represents the runtime instance of a clip on the CinemachineTrack.
    /// </summary>
    sealed class CinemachineShotPlayable : PlayableBehaviour
    {
        /// <summary>
        /// asset for the virtual camera
        /// </summary>
        public CinemachineVirtualCameraBase VirtualCamera;
    }

    /// <summary>
    /// A Timeline track for Cinemachine
    /// </summary>
    [Serializable]
    [TrackBindingType(typeof(CinemachineBrain))]
    [TrackClipType(typeof(CinemachineShot))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackColor(0.53f, 0.0f, 0.08f)]
    public class CinemachineTrack : TrackAsset
    {
        /// <summary>Create a mixer to apply the blending.</summary>
        /// <param name="graph">graph that owns the Playable</param>
        /// <param name="go">the GameObject bound to the timeline</param>
        /// <param name="inputCount">the number of clips on the track</param>
        /// <returns>The playable for the CinemachineMixer</returns>
        public override Playable CreateTrackMixer(
            PlayableGraph graph, UnityEngine.GameObject go, int inputCount)
        {
            // Set the displayNames of the clips - a user-visible feature.
            foreach (TimelineClip c in GetClips())
            {
                // This cast throws if a clip holds any other asset type. TrackClipType declares
                // CinemachineShot as this track's clip type.
                CinemachineShot shot = (CinemachineShot)c.asset;
                CinemachineVirtualCameraBase vcam
                     = shot.VirtualCamera.Resolve(graph.GetResolver());
                // A reference that does not resolve in this graph leaves the clip's current
                // display name unchanged.
                if (vcam != null)               
                    c.displayName = vcam.Name;
            }

            // Create a mixer for the clips
            ScriptPlayable<CinemachineMixer> mixer
                = ScriptPlayable<CinemachineMixer>.Create(graph);
            // The mixer gets one input per clip on the track.
            mixer.SetInputCount(inputCount);
            return mixer;
        }
    }
}
