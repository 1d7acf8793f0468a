using GGJ2017;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A missile pulled toward the planet; it is removed when it reaches the ground or hits something,
/// and a hit player dies.
/// </summary>
public class Missile : MonoBehaviour
{
    public Vector3 PlanetPosition;
    public float PlanetRadius;
    public float Gravity = 9.81f;

    private Transform CachedTransform;
    private Rigidbody rb;

    private void Awake()
    {
        CachedTransform = transform;
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        Vector3 towardsPlanet = PlanetPosition - CachedTransform.position;
        if (towardsPlanet.magnitude <= PlanetRadius) {
            NetworkServer.Destroy(gameObject);
            return;
        }
        rb.AddForce(towardsPlanet.normalized * Gravity, ForceMode.Acceleration);
    }

    private void OnCollisionEnter(Collision collision)
    {
        PlayerController player = collision.gameObject.transform.GetComponentInParent<PlayerController>();
        if (player != null)
            player.OnMissileHit();

        NetworkServer.Destroy(gameObject);
    }
}
