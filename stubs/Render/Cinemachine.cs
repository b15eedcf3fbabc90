// Plain stand-in for Unity's Cinemachine 2.x package: camera settings as state; the brain puts its camera at the live virtual camera (no blending, damping or shake).
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public static LensSettings Default => new LensSettings { FieldOfView = 40f, NearClipPlane = 0.1f, FarClipPlane = 5000f };
        public float FieldOfView;
        public float NearClipPlane;
        public float FarClipPlane;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;
        public Transform m_Follow, m_LookAt;
        public override Transform Follow { get => m_Follow; set => m_Follow = value; }
        public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        // The pipeline components (CinemachineTransposer, CinemachineComposer...) are those on this object or its children.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
        public float m_PitchDamping, m_YawDamping, m_RollDamping;
    }

    public class CinemachineComposer : CinemachineComponentBase
    {
        public float m_HorizontalDamping = 0.5f, m_VerticalDamping = 0.5f;
    }

    // Puts its camera where the live virtual camera (the active one of highest priority) is, placed at its Follow
    // target plus the transposer's offset in the target's frame and aimed at its LookAt target; no blending or damping.
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCamera live = null;
            foreach (var v in FindObjectsOfType<CinemachineVirtualCamera>())
                if (v.isActiveAndEnabled && (live == null || v.Priority > live.Priority)) live = v;
            if (live == null) return;
            Transform vt = live.transform, follow = live.Follow, look = live.LookAt;
            var transposer = live.GetCinemachineComponent<CinemachineTransposer>();
            if (follow != null) vt.position = follow.position + follow.rotation * (transposer != null ? transposer.m_FollowOffset : Vector3.zero);
            if (look != null) vt.LookAt(look.position, follow != null ? follow.up : Vector3.up);
            transform.position = vt.position;
            transform.rotation = vt.rotation;
        }
    }

    public abstract class CinemachineExtension : MonoBehaviour { }

    public class CinemachineImpulseListener : CinemachineExtension
    {
        public float m_Gain = 1f;
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse(Vector3 velocity) { }
    }
}
