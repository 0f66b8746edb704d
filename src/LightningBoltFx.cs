/*
 * Draws a lightning-like line of particles between a source and a target transform. Start emits
 * TotalParticles once with emission turned off and keeps them in an array. Each Update places
 * every particle along the source–target segment, pushes it sideways by a moving cosine wave plus
 * Perlin noise, and writes the array back. A deactivated source or target is dropped, and its last
 * known position is used instead.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class LightningBoltFx : MonoBehaviour
{
    public Vector3 SourceOffset = Vector3.zero;
    public Vector3 TargetOffset = Vector3.zero;
    public int TotalParticles = 100;
    public Color Color = Color.white;
    public float ParticleSize = 0.1f;
    public float Speed = 1f;
    public float Scale = 1f;
    public float Zigs = 1f;
    public float PerlinScale = 1f;
    [Range(0,1)]
    public float PerlinFactor;
    public AnimationCurve ScaleFactor = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1,1));

    private Transform m_source;
    public Transform Source
    {
        get { return m_source; }
        set { m_source = value; }
    }
    public Transform Target;
    private ParticleSystem.Particle[] particles;
    private ParticleSystem m_particleSystem;
    private Vector3 m_lastTargetPos;
    private Vector3 m_lastSourcePos;

    void Start()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
        // With emission off, the particle count stays fixed at what Emit produced, so the array
        // read back below matches what Update rewrites.
        m_particleSystem.enableEmission = false;
        m_particleSystem.simulationSpace = ParticleSystemSimulationSpace.World;
        m_particleSystem.Emit(TotalParticles);

        particles = new ParticleSystem.Particle[m_particleSystem.particleCount];
        m_particleSystem.GetParticles(particles);
    }

    /// <summary>
    /// Editor default: the bolt starts from its own transform.
    /// </summary>
    private void Reset()
    {
        Source = transform;
    }

    void Update()
    {
        if (Target && !Target.gameObject.activeSelf)
            Target = null;
        if (Source && !Source.gameObject.activeSelf)
            Source = null;  
        if (Target)
        {
            transform.position = Target.position;
            m_lastTargetPos = Target.position;
        }
        else
        {
            transform.position = m_lastTargetPos;
        }
        if (Source)
        {
            m_lastSourcePos = Source.position;
        }

        Vector3 sourcePos = (Source ? Source.position + SourceOffset : m_lastSourcePos);
        Vector3 targetPos = (Target ? Target.position + TargetOffset : m_lastTargetPos);
        float distance = Vector2.Distance(sourcePos, targetPos);
        // Crossing with the forward axis gives the in-plane perpendicular to the bolt, which the
        // zigzag offsets along.
        Vector2 perpDir = Vector3.Cross(Vector3.forward, targetPos - sourcePos).normalized;

        float rad2Pi = Mathf.PI * 2;
        for (int i = 0; i < particles.Length; ++i)
        {
            // Spreads particles evenly from source to target; with 100 particles, i = 0 gives 0
            // and i = 99 gives 1.
            float factor = i / (float)(particles.Length - 1);
            Vector3 posFromTo = Vector3.Lerp(sourcePos, targetPos, factor);

            // Over the whole bolt the phase spans distance·π·Zigs. With Zigs 1 and distance 2,
            // that is 2π, one full cosine period.
            float sinFactor = Mathf.Cos(factor * distance * rad2Pi * Zigs / 2 + Time.time * Speed);
            float noise = 2 * Mathf.PerlinNoise(Time.time * Speed + PerlinScale * factor, 0) - 1;
            float perlinFactor = sinFactor + PerlinFactor * noise;
            Vector3 offsetPerp = perpDir * perlinFactor;
            posFromTo += offsetPerp * Scale * ScaleFactor.Evaluate(factor);
            particles[i].position = posFromTo;
            particles[i].color = Color;
            // Remaining lifetime is reset to 1 every frame, so particles persist as long as Update
            // keeps rewriting them.
            particles[i].lifetime = 1f;
            // The size shrinks where ScaleFactor widens the zigzag.
            particles[i].size = ParticleSize / ScaleFactor.Evaluate(factor);
        }
        m_particleSystem.SetParticles(particles, particles.Length);
    }
}
