/*
 * Copies LandingParticlesPrefab at a point, its forward along the given normal, and destroys the
 * copy ParticlesLifetime seconds later.
 */
using UnityEngine;

public class ParticleSystemFactory : MonoBehaviour
{
    public GameObject LandingParticlesPrefab;
    public float ParticlesLifetime = 2f;

    public void CreateLandingParticles(Vector3 position, Vector3 normal)
    {
        GameObject particles = Instantiate(LandingParticlesPrefab, position, Quaternion.LookRotation(normal));
        Destroy(particles, ParticlesLifetime);
    }
}
