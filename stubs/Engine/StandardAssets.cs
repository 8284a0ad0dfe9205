// Stand-in for Unity's Standard Assets (UnityStandardAssets): the car (CarController drives the car along the track's
// +x from throttle and top speed), the image effects the game uses, and Water; nothing is drawn or heard.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public enum SpeedType { MPH, KPH }

    [RequireComponent(typeof(Rigidbody))]
    public class CarController : MonoBehaviour
    {
        private const float CoastDeceleration = 2f;
        private const float BrakeDeceleration = 10f;
        private const float HandbrakeDeceleration = 10f;
        private const float ReverseShare = 0.3f;
        private const int NoOfGears = 5;

        private float m_FullTorqueOverAllWheels = 2500f;
        private float m_ReverseTorque = 500f;
        private float m_BrakeTorque = 20000f;
        private float m_MaximumSteerAngle = 25f;
        private float m_Topspeed = 200f;
        private SpeedType m_SpeedType = SpeedType.KPH;
        private float m_Handbrake;
        private Rigidbody m_Rigidbody;

        public bool Skidding { get; set; }
        public float BrakeInput { get; private set; }
        public float CurrentSteerAngle { get; private set; }
        public float CurrentSpeed { get { return Body == null ? 0f : Body.velocity.magnitude * UnitsPerMetrePerSecond; } }
        public float MaxSpeed { get { return m_Topspeed; } }
        public float Revs { get; private set; }
        public float AccelInput { get; private set; }

        private float UnitsPerMetrePerSecond { get { return m_SpeedType == SpeedType.KPH ? 3.6f : 2.23693629f; } }

        private Rigidbody Body
        {
            get
            {
                if (m_Rigidbody == null)
                    m_Rigidbody = GetComponent<Rigidbody>();
                return m_Rigidbody;
            }
        }

        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            steering = Mathf.Clamp(steering, -1f, 1f);
            AccelInput = Mathf.Clamp(accel, 0f, 1f);
            BrakeInput = -1f * Mathf.Clamp(footbrake, -1f, 0f);
            m_Handbrake = Mathf.Clamp(handbrake, 0f, 1f);
            CurrentSteerAngle = steering * m_MaximumSteerAngle;
            Rigidbody body = Body;
            if (body != null && !body.floor.HasValue)
                body.floor = body.position.y;
            foreach (WheelCollider wheel in GetComponentsInChildren<WheelCollider>())
            {
                wheel.motorTorque = AccelInput * m_FullTorqueOverAllWheels / 4f;
                wheel.brakeTorque = BrakeInput * m_BrakeTorque + m_Handbrake * float.MaxValue;
                wheel.steerAngle = CurrentSteerAngle;
            }
        }

        /// <summary>The track's height is where the car stands when it starts; it does not fall below it.</summary>
        private void Start()
        {
            Rigidbody body = Body;
            if (body != null && !body.floor.HasValue)
                body.floor = body.position.y;
        }

        public void SetFullTorqueOverAllWheels(float torque) { m_FullTorqueOverAllWheels = torque; }

        public void SetTopSpeed(int topSpeed) { m_Topspeed = topSpeed; }

        private float WheelRadius()
        {
            WheelCollider wheel = GetComponentInChildren<WheelCollider>(true);
            return wheel == null ? 0.5f : Mathf.Max(wheel.radius, 0.05f);
        }

        /// <summary>One fixed step of driving: on the ground the speed along +x follows the pedals.</summary>
        internal void Drive(Rigidbody body, float dt)
        {
            if (!body.floor.HasValue)
                return;
            float top = m_Topspeed / UnitsPerMetrePerSecond;
            Vector3 v = body.velocity;
            // Only the x component is driven; CurrentSteerAngle never turns the car here, unlike
            // Standard Assets' CarController, which steers and pushes through the wheel colliders.
            float s = v.x;
            if (body.OnFloor)
            {
                float perTorque = 1f / (Mathf.Max(body.mass, 1e-4f) * WheelRadius());
                float target = AccelInput * top;
                if (BrakeInput > 0f)
                {
                    if (s > 0.1f)
                        s = Mathf.MoveTowards(s, 0f, BrakeInput * BrakeDeceleration * dt);
                    else
                        s = Mathf.MoveTowards(s, -BrakeInput * top * ReverseShare, BrakeInput * m_ReverseTorque * perTorque * dt);
                }
                else if (AccelInput > 0f && s < target)
                    s = Mathf.MoveTowards(s, target, AccelInput * m_FullTorqueOverAllWheels * perTorque * dt);
                else
                    s = Mathf.MoveTowards(s, target, CoastDeceleration * dt);
                s = Mathf.MoveTowards(s, 0f, m_Handbrake * HandbrakeDeceleration * dt);
                v.x = Mathf.Clamp(s, -top, top);
                body.velocity = v;
            }
            float share = top > 0f ? Mathf.Clamp01(Mathf.Abs(v.x) / top) : 0f;
            float gear = Mathf.Min(Mathf.Floor(share * NoOfGears), NoOfGears - 1);
            float inGear = share * NoOfGears - gear;
            Revs = Mathf.Lerp(gear / NoOfGears * 0.5f, 1f, inGear);
        }
    }

    [RequireComponent(typeof(CarController))]
    public class CarAudio : MonoBehaviour { }

    /// <summary>
    /// Empty here; in Standard Assets it reads the Horizontal and Vertical axes and calls Move each
    /// fixed step, so here Move runs only when some other code calls it.
    /// </summary>
    [RequireComponent(typeof(CarController))]
    public class CarUserControl : MonoBehaviour { }

    /// <summary>
    /// Empty here; in Standard Assets it plays skid sounds and tyre smoke and marks when wheels
    /// slip, so Skidding changes only when other code sets it.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class WheelEffects : MonoBehaviour { }
}

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour { }

    public class DepthOfField : PostEffectsBase
    {
    }
}

namespace UnityStandardAssets.Water
{
    public class Water : MonoBehaviour
    {
        public enum WaterMode { Simple = 0, Reflective = 1, Refractive = 2 }

        public WaterMode waterMode = WaterMode.Refractive;
    }
}

// The older image effects' base, in the global namespace where its effects (ColorCorrectionEffect) find it.
[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    private Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null)
                m_Material = new Material(shader);
            return m_Material;
        }
    }
}
