// Stand-in for the Unity engine's effects (UnityEngine: ParticleSystem, Light, LensFlare, RenderSettings, Terrain,
// LineRenderer, ShadowQuality) and the effect packages Detonator and the beam scripts (BeamParam, BeamLine):
// components keep their values and play state; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) : this()
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMax = constant;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max) : this()
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMax = value; } }
            public float curveMultiplier { get; set; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get { return colorMax; } set { colorMax = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // The modules are views on their system: a copy's setters write back, as the engine's do.
        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool prewarm { get { return ps.prewarm; } set { ps.prewarm = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return ps.startDelay; } set { ps.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.startSizeCurve; } set { ps.startSizeCurve = value; } }
            public MinMaxCurve startRotation { get { return ps.startRotation; } set { ps.startRotation = value; } }
            public MinMaxGradient startColor { get { return ps.startColorGradient; } set { ps.startColorGradient = value; } }
            public MinMaxCurve gravityModifier { get { return ps.gravityModifier; } set { ps.gravityModifier = value; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return ps.rateOverDistance; } set { ps.rateOverDistance = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem ps;

            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.shapeEnabled; } set { ps.shapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return ps.shapeType; } set { ps.shapeType = value; } }
            public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
            public float angle { get { return ps.shapeAngle; } set { ps.shapeAngle = value; } }
            public Vector3 position { get { return ps.shapePosition; } set { ps.shapePosition = value; } }
            public Vector3 rotation { get { return ps.shapeRotation; } set { ps.shapeRotation = value; } }
            public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
        }

        private float duration = 5f;
        private bool loop = true;
        private bool prewarm;
        private bool playOnAwake = true;
        private MinMaxCurve startDelay = 0f;
        private MinMaxCurve startLifetime = 5f;
        private MinMaxCurve startSpeed = 5f;
        private MinMaxCurve startSizeCurve = 1f;
        private MinMaxCurve startRotation = 0f;
        private MinMaxGradient startColorGradient = Color.white;
        private MinMaxCurve gravityModifier = 0f;
        private float simulationSpeed = 1f;
        private int maxParticles = 1000;
        private bool emissionEnabled = true;
        private MinMaxCurve rateOverTime = 10f;
        private MinMaxCurve rateOverDistance = 0f;
        private bool shapeEnabled = true;
        private ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        private float shapeRadius = 1f;
        private float shapeAngle = 25f;
        private Vector3 shapePosition;
        private Vector3 shapeRotation;
        private Vector3 shapeScale = Vector3.one;
        private bool playing;
        private bool paused;

        // A system that plays on awake is playing from the start, as the scene's would be.
        public ParticleSystem() { playing = playOnAwake; }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool isPlaying { get { return playing; } }
        public bool isPaused { get { return paused; } }
        /// <summary>
        /// Nothing is simulated in this stub, so the count is only ever set to zero and reads 0
        /// even while playing, unlike Unity, where it counts the live particles.
        /// </summary>
        public int particleCount { get; private set; }
        /// <summary>
        /// The playback time never advances here; it keeps whatever was set until Stop resets it to
        /// zero, unlike Unity, where it runs on while the system plays.
        /// </summary>
        public float time { get; set; }

        // The old direct settings, still used by some scripts.
        public Color startColor { get { return startColorGradient.color; } set { startColorGradient = value; } }

        public float startSize { get { return startSizeCurve.constant; } set { startSizeCurve = value; } }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
                return new[] { this };
            return transform.SelfAndDescendants().SelectMany(t => t.gameObject.GetComponents<ParticleSystem>()).ToList();
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = true;
                ps.paused = false;
            }
        }

        /// <summary>
        /// Stop here clears the particles at once, unlike Unity, whose default stop only ends
        /// emission and lets the existing particles live out their lifetime.
        /// </summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = ps.paused = false;
                ps.particleCount = 0;
                ps.time = 0f;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.playing)
                {
                    ps.playing = false;
                    ps.paused = true;
                }
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.particleCount = 0;
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Disc = 4 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Material skybox { get; set; } = new Material { name = "Default-Skybox" };
        public static Light sun { get; set; }
    }

    public sealed class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
    }

    public sealed class Terrain : Behaviour
    {
        // The scene's terrain comes with its data.
        public TerrainData terrainData { get; set; } = new TerrainData();
        public float heightmapPixelError { get; set; } = 5f;
        public float basemapDistance { get; set; } = 1000f;
        public float treeDistance { get; set; } = 5000f;
        public float treeBillboardDistance { get; set; } = 50f;
    }

    public class LineRenderer : Renderer
    {
        private List<Vector3> positions;
        private int positionsOwner;

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        private List<Vector3> Positions
        {
            get { return InstanceState.Own(this, ref positions, ref positionsOwner, p => new List<Vector3>(p)); }
        }

        public LineRenderer() { positions = new List<Vector3> { Vector3.zero, Vector3.forward }; positionsOwner = GetInstanceID(); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < Positions.Count)
                Positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return Positions[index]; }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }
}

public class Detonator : MonoBehaviour
{
    public float size = 10f;
    public Color color = Color.white;
    public bool explodeOnStart = true;
    public float duration = 3f;
    public float detail = 1f;

    private void Start()
    {
        if (explodeOnStart)
            Explode();
    }

    /// <summary>
    /// The body is empty in this stub, so exploding, whether on Start or by a call, spawns nothing;
    /// Detonator's own Explode builds and plays its explosion effects.
    /// </summary>
    public void Explode() { }

    public void Reset() { }
}

public class BeamParam : MonoBehaviour
{
    public Color BeamColor = Color.white;
    public float AnimationSpd = 0.1f;
    public float Scale = 1f;
    public float MaxLength = 32f;
    public bool bEnd;
}

public class BeamLine : MonoBehaviour
{
    public Color BeamColor = Color.white;
    public float StartSize = 1f;
    public float AnimationSpd = 0.1f;
    public float MaxLength = 16f;
}
