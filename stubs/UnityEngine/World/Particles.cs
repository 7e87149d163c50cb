// Stands in for Unity's ParticleSystem and ParticleSystemRenderer: play state and module values are kept, no particle is made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // The modules are views: their setters write through to the system they came from.
        public struct MainModule
        {
            internal ParticleSystem ps;
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool prewarm { get { return ps.prewarm; } set { ps.prewarm = value; } }
            public bool useUnscaledTime { get { return ps.useUnscaledTime; } set { ps.useUnscaledTime = value; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
        }
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        }
        public struct TrailModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.trailsEnabled; } set { ps.trailsEnabled = value; } }
        }
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get { return ps.shapeEnabled; } set { ps.shapeEnabled = value; } }
            public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
        }
        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem ps;
            /// <summary>
            /// Only the constant is kept. Unity's MinMaxCurve can also hold curves and random
            /// ranges, which this stub's struct cannot express.
            /// </summary>
            public MinMaxCurve x { get { return ps.velX; } set { ps.velX = value.constant; } }
            public MinMaxCurve y { get { return ps.velY; } set { ps.velY = value.constant; } }
            public float xMultiplier { get { return ps.velX; } set { ps.velX = value; } }
            public float yMultiplier { get { return ps.velY; } set { ps.velY = value; } }
        }

        bool loop = true, prewarm, trailsEnabled, useUnscaledTime, emissionEnabled = true, shapeEnabled = true;
        float simulationSpeed = 1f, velX, velY;
        Vector3 shapeScale = Vector3.one;
        public MainModule main { get { return new MainModule { ps = this }; } }
        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public TrailModule trails { get { return new TrailModule { ps = this }; } }
        public ShapeModule shape { get { return new ShapeModule { ps = this }; } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { ps = this }; } }
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public bool isPlaying { get; private set; }
        public bool isEmitting { get { return isPlaying && emissionEnabled; } }
        public void Play() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
        public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false; }
        /// <summary>
        /// The body is empty. Unity's Clear removes all live particles, but this stub never makes
        /// any, so nothing is lost.
        /// </summary>
        public void Clear() { }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial { get; set; }
    }
}
