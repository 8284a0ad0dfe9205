// Stand-in for Cinemachine (the camera package): a virtual camera follows its target at the transposer's offset,
// and the brain on the real camera takes the position of the live virtual camera. Timeline shots and the vector
// helpers of Cinemachine.Utility.
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;

        public virtual Transform Follow { get; set; }

        public virtual Transform LookAt { get; set; }

        public int Priority { get { return m_Priority; } set { m_Priority = value; } }

        public string Name { get { return name; } }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponentsInChildren<T>(true).FirstOrDefault();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera { get { return GetComponentInParent<CinemachineVirtualCameraBase>(); } }
    }

    /// <summary>Keeps its virtual camera at the follow target plus the offset.</summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0, 0, -10);

        void LateUpdate()
        {
            CinemachineVirtualCameraBase camera = VirtualCamera;
            if (camera != null && camera.Follow != null)
                camera.transform.position = camera.Follow.position + m_FollowOffset;
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineVirtualCameraBase ActiveVirtualCamera
        {
            get { return FindObjectsOfType<CinemachineVirtualCameraBase>().OrderByDescending(c => c.Priority).FirstOrDefault(); }
        }

        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = ActiveVirtualCamera;
            if (live != null)
            {
                transform.position = live.transform.position;
                transform.rotation = live.transform.rotation;
            }
        }
    }
}

namespace Cinemachine
{
    /// <summary>A Timeline clip asset: the virtual camera that is live while the clip plays.</summary>
    public sealed class CinemachineShot : PlayableAsset
    {
        public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;
    }

    /// <summary>The Cinemachine track's mixer: blends the shots' virtual cameras (nothing is blended here).</summary>
    public sealed class CinemachineMixer : PlayableBehaviour { }
}

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        public const float Epsilon = 0.0001f;

        /// <summary>The vector less its part along the plane's (unit) normal.</summary>
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
        {
            return vector - Vector3.Dot(vector, planeNormal) * planeNormal;
        }

        public static bool AlmostZero(this Vector3 v)
        {
            return v.sqrMagnitude < Epsilon * Epsilon;
        }

        /// <summary>The angle from one vector to the other, in degrees, signed by the turn about the reference normal.</summary>
        public static float SignedAngle(this Vector3 from, Vector3 to, Vector3 refNormal)
        {
            return Vector3.SignedAngle(from, to, refNormal);
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
