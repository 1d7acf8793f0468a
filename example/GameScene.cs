using System.Collections.Generic;
using GGJ2017;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Builds what the Unity scene and its prefabs would hold: the planet, the particle factory, two
/// start positions, the prefabs in Resources, a local and a remote player, and the debug mover.
/// Art stays blank. The local player's camera looks at the planet from above and behind, so the
/// middle of the screen is on the planet and the corner at (0, 0) is not.
/// </summary>
public class GameScene
{
    public static readonly Vector3 PlanetOnScreen = new Vector3(400f, 300f, 0f);

    public GameObject World;
    public PlayerController Local;
    public PlayerController Remote;
    public Rigidbody Mover;

    GameObject deathAnimation;

    public GameScene()
    {
        Host.Reset();
        World = new GameObject("Planet");
        World.AddComponent<MeshFilter>().mesh = new Mesh { vertices = SphereVertices(50f) };
        World.AddComponent<MeshRenderer>();
        World.AddComponent<SphereCollider>().radius = 50f;
        World.AddComponent<Planet>();
        World.AddComponent<SpheralWaveFunction>().Radius = 50f;

        new GameObject("ParticleSystemFactory").AddComponent<ParticleSystemFactory>().LandingParticlesPrefab = Prefab("LandingParticles");
        deathAnimation = Prefab("DeathAnimation");
        new GameObject("StartPosition").AddComponent<NetworkStartPosition>().transform.position = new Vector3(0f, 0f, 50.5f);
        new GameObject("StartPosition").AddComponent<NetworkStartPosition>().transform.position = new Vector3(0f, 0f, -50.5f);

        GameObject missile = new GameObject("Missile");
        missile.AddComponent<Rigidbody>();
        missile.AddComponent<SphereCollider>().radius = 0.25f;
        missile.AddComponent<Missile>();
        Host.Store("Missile", missile);

        Local = Player("LocalPlayer", new Vector3(0f, 50.5f, 0f), true);
        Remote = Player("RemotePlayer", new Vector3(0f, -50.5f, 0f), false);

        Mover = new GameObject("TestMissile").AddComponent<Rigidbody>();
        Mover.gameObject.AddComponent<TestMissile>();
    }

    /// <summary>Sends a collision message to target, as the physics engine would.</summary>
    public static void Collide(GameObject target, GameObject other, string message = "OnCollisionEnter")
    {
        target.SendMessage(message, new Collision { gameObject = other });
    }

    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Host.Store(name, prefab);
        return prefab;
    }

    PlayerController Player(string name, Vector3 position, bool local)
    {
        Vector3 normal = position.normalized;
        GameObject root = new GameObject(name);
        root.transform.position = position;

        GameObject body = Child(root, "Body", position);
        body.tag = "PlayerBody";
        body.AddComponent<Rigidbody>();
        body.AddComponent<SphereCollider>();
        body.AddComponent<MeshRenderer>();
        body.AddComponent<PlayerBody>();

        GameObject head = Child(root, "Head", position + normal * 1.3f);
        head.AddComponent<SphereCollider>();
        head.AddComponent<MeshRenderer>();
        head.AddComponent<PlayerHead>();

        GameObject ui = Child(root, "UI", position);
        Child(ui, "StunMeter", position).AddComponent<Image>();
        ui.AddComponent<PlayerUI>();

        GameObject camera = Child(root, "Camera", normal * 80f + Vector3.forward * -30f);
        camera.AddComponent<Camera>();
        camera.AddComponent<PlayerCamera>();
        camera.transform.LookAt(Vector3.zero, normal);

        PlayerController player = root.AddComponent<PlayerController>();
        player.DeathAnimationPrefab = deathAnimation;
        player.isLocalPlayer = local;
        return player;
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject child = new GameObject(name);
        child.transform.position = position;
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>Rings of 16 vertices from the top pole (0, radius, 0) to the bottom one.</summary>
    static Vector3[] SphereVertices(float radius)
    {
        List<Vector3> vertices = new List<Vector3>();
        for (int ring = 0; ring <= 32; ring++) {
            float theta = Mathf.PI * ring / 32f;
            for (int segment = 0; segment < 16; segment++) {
                float phi = 2f * Mathf.PI * segment / 16f;
                vertices.Add(new Vector3(System.MathF.Sin(theta) * System.MathF.Cos(phi), System.MathF.Cos(theta), System.MathF.Sin(theta) * System.MathF.Sin(phi)) * radius);
            }
        }
        return vertices.ToArray();
    }
}
