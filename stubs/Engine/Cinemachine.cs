// Stand-in for Cinemachine (the camera package): a virtual camera follows its target at the transposer's offset,
// and the brain on the real camera takes the position of the live virtual camera.
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;

        public virtual Transform Follow { get; set; }

        public virtual Transform LookAt { get; set; }

        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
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

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }

        public static void EndSample() { }
    }
}
