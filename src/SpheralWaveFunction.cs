/*
 * Deforms a sphere mesh with ripples from collisions: each contact adds a wave at the hit point in
 * mesh space. Every frame the mesh is rebuilt from its original vertices, and each vertex moves
 * along its outward direction by the sum of nearby live waves. A wave's height at a vertex depends
 * on its arc distance from the wave's origin and on the wave's age. It is zero outside a band that
 * moves outward at WaveSpeed, follows a damped sine inside the band, and is clamped. Waves are
 * dropped 10 seconds after creation.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SpheralWaveFunction : MonoBehaviour {
    public float MaxWaveAmplitude = 5f;
    public float WaveSpeed = 2f;
    public float Radius = 100f;
    public float Dumping = 0.9f;
    public float Multiplier = 1f;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Mesh cachedMesh_m;
 
    public Mesh CachedMesh 
    {
         get { return cachedMesh_m; }
         set { cachedMesh_m = value; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int verticesLength_m;

    protected int VerticesLength {
        get { return verticesLength_m; }
        set { verticesLength_m = value;  }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Vector3[] verticesOriginal_m;

    protected Vector3[] OrigVertices {
        get { return verticesOriginal_m; }
        set { verticesOriginal_m = value;  }
    }


    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Vector3[] normals_m;

    protected Vector3[] Normals {
        get { return normals_m; }
        set { normals_m = value; }
    }

    private List<Wave> waves_m;

    private List<Wave> Waves
    {
        get
        {
            if (waves_m == null)
            {
                waves_m = new List<Wave>();
            }
            return waves_m;
        }
    }  
    

    void Awake()
    {
        // Speed and amplitude are divided by the mean world scale so that world-unit settings
        // apply to the mesh-local vertices: a scale of 50 turns an amplitude of 5 into 0.1.
        Vector3 s = transform.lossyScale;
        float scale = (s.x + s.y + s.z) / 3f;
        WaveSpeed /= scale;
        MaxWaveAmplitude /= scale;

        CachedMesh = this.GetComponent<MeshFilter>().mesh;
        OrigVertices = CachedMesh.vertices;
        VerticesLength = OrigVertices.Length;
        Normals = new Vector3[VerticesLength];
        // Each normal is the direction from the mesh origin to the original vertex, which is the
        // outward direction for a sphere centred there.
        for (var vertIndex = 0; vertIndex < VerticesLength; vertIndex++)
        {
            Normals[vertIndex] = OrigVertices[vertIndex].normalized;
        }
    }

	void Start () {
         
	}
	
	void Update () {

        // Starting from the original vertices each frame keeps displacements from adding up across
        // frames.
        var vertices = new Vector3[VerticesLength];
        var now = Time.fixedTime;

        Waves.RemoveAll(w => w.IsExpired(now));

        for (var vertIndex = 0; vertIndex < VerticesLength; vertIndex++)
        {
            Vector3 originalVertex = OrigVertices[vertIndex];
            Vector3 normal = Normals[vertIndex];

            Vector3 newVertex = new Vector3(originalVertex.x, originalVertex.y, originalVertex.z);

            foreach (Wave wave in Waves)
            {
                // Only vertices within 1 local unit of the wave origin are moved by this wave.
                if (Vector3.Distance(wave.OriginVertex, newVertex) > 1f) {
                    continue;
                }
                
                float dist = DistanceBetweenPointsOnSphereSurface(wave.OriginVertex, newVertex);
                newVertex += normal * WaveAmplitudeOnDistance(wave, dist, now);
                
            }
            vertices[vertIndex] = newVertex;
        }
        CachedMesh.vertices = vertices;
        CachedMesh.RecalculateBounds();
	}

    void OnCollisionEnter(Collision collision)
    {   
        float impulseMagnitude = collision.impulse.magnitude;
        // A log scale keeps duration small even for big hits: an impulse of 1000 gives a duration
        // of 3 and a frequency of 1.5. An impulse of 1 or less would give zero or a negative
        // value, so it makes no wave.
        if (impulseMagnitude <= 1f) return;
        float impactDuration = (float)Math.Log10(impulseMagnitude);
        float frequency = impactDuration / 2f;

        // The contact point is in world space and the vertices are mesh-local.
        Impact(transform.InverseTransformPoint(collision.contacts[0].point), impactDuration, impulseMagnitude, frequency);
    }

    /// <summary>
    /// Adds a wave at a mesh-local position; it starts moving vertices in the next Update.
    /// </summary>
    public void Impact(Vector3 surfacePos, float impactDuration, float impactMagnitude, float frequency)
    {
        Waves.Add(
            new Wave(
                surfacePos,
                impactDuration,
                impactMagnitude,
                frequency
            )
        );
        Debug.Log("Wave added!");
    }

    float WaveAmplitudeOnDistance(Wave wave, float dist, float time)
    {
        // The front radius r grows with age, and l is the length of the wave train; the result is
        // non-zero only for dist between r − WaveEase and r + l + WaveEase. With WaveSpeed 2,
        // ImpactDuration 3 and age 1, r is 2 and l is 6, so dist 5 gives d = −3 at full strength,
        // while dist 9 gives 0.
        var t = time - wave.Created;
        float l = WaveSpeed * wave.ImpactDuration;
        float r = WaveSpeed * t;
        float d = dist - r;
        float y = 1f; //easing function                               

        if (d < 0)
        {
            d += Wave.WaveEase;
            if (d <= 0)
                return 0; // before wave, this part of vertex is not affected yet         
            // In that example, dist 1.5 gives d = 0.5 after the ease is added, so y is 0.5 on the
            // linear ramp.
            y = d / Wave.WaveEase; //smooth easing function
        }
        else
        {
            d = d - l;

            if (d > 0)
            {
                d -= Wave.WaveEase;
                if (d >= 0)
                    return 0;// after wave, this part of vertex is not affected anymore
                y = -d / Wave.WaveEase; //smooth easing function                          
            }
        }

        // Strength falls as Dumping to the power of the arc distance, so 0.9^10 is about 0.35, but
        // it stays full within 1 unit.
        var f = (float)Math.Pow(Dumping, dist); //dumping function
        if (dist <= 1f) {
            f = 1f;
        }

        // The sine's period in d equals the frequency value, which is 1.5 for an impulse of 1000;
        // the result is scaled by magnitude, damping and ramp, then clamped to plus or minus
        // MaxWaveAmplitude.
        float h = (float)Math.Sin((2 * Mathf.PI * wave.InverseFrequency) * d) * wave.ImpactMagnitude * f * y;
        h = h * Multiplier;

        if (h > MaxWaveAmplitude)
            h = MaxWaveAmplitude;
        else if (h < -MaxWaveAmplitude)
            h = -MaxWaveAmplitude;

        return h;
    }

    public float DistanceBetweenPointsOnSphereSurface(Vector3 p1, Vector3 p2)
    {
        // Arc length from the angle between the two points as seen from the mesh origin: 90
        // degrees with Radius 100 gives about 157.
        return Math.Abs(Vector3.Angle(p1, p2)) * Mathf.PI * Radius / 180f;
    }

    class Wave
    {
        public IEnumerable<Vector3> influencedVertices;

        public Wave(Vector3 vertex, float impactDuration, float impactMagnitude, float frequency)
        {
            Created = Time.fixedTime;
            // Each wave lives 10 seconds of fixed time, checked through IsExpired in Update.
            Expire = Created + 10f;
            OriginVertex = vertex;
            ImpactDuration = impactDuration;
            ImpactMagnitude = impactMagnitude; 
            InverseFrequency = 1f / frequency;
        }       

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private float inverseFrequency_m;
        public float InverseFrequency
        {
            get { return inverseFrequency_m; }
            private set { inverseFrequency_m = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private float impactDuration_m;

        public float ImpactDuration
        {
            get { return impactDuration_m; }
            private set { impactDuration_m = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private float impactMagnitude_m;

        public float ImpactMagnitude
        {
            get { return impactMagnitude_m; }
            private set { impactMagnitude_m = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private float lifeTimeMilliseconds_m;

        public float LifeTimeMilliseconds
        {
            get { return lifeTimeMilliseconds_m; }
            private set { lifeTimeMilliseconds_m = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Vector3 originVertex_m;

        public Vector3 OriginVertex
        {
            get { return originVertex_m; }
            private set { originVertex_m = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private float created_m;
        public float Created 
        {
            get { return created_m; }
            private set { created_m = value; }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private float expire_m;

        public float Expire 
        {
            get { return expire_m; }
            set { expire_m = value; }
        }

        public bool IsExpired(float time)
        {
            return (time > Expire);
        }

        /// <summary>
        /// Width of the linear ramps at both edges of the band, shared by all waves.
        /// </summary>
        public static float WaveEase = 1f;
    }
    
}
