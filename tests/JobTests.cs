/*
 * Exercises player movement, jumping, missile fire, death and respawn, stuns, the player view,
 * planet ripples and a debug mover through a shared scene fixture. Each test derives from
 * SceneTest, so it gets a fresh GameScene with a local player, a remote player and a planet world.
 * Input is set with Host.Point, Host.Press and Host.Hold, collisions are injected with
 * GameScene.Collide or SendMessage, and Host.Frame advances time before the assertions. The
 * expected numbers treat one frame as 0.02 s.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

// The stand-in's state is static: each test builds a new scene, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so this initializer gives every test its
    /// own scene.
    /// </summary>
    protected GameScene scene = new GameScene();

    /// <summary>
    /// Looks up the local player's PlayerBody on each access, so it still resolves after respawns
    /// move the player.
    /// </summary>
    protected PlayerBody Body { get { return scene.Local.GetComponentInChildren<PlayerBody>(); } }

    /// <summary>
    /// Puts the local body in contact with the planet, which counts as landing for the jump and
    /// particle tests.
    /// </summary>
    protected void Land() { GameScene.Collide(Body.gameObject, scene.World); }

    /// <summary>
    /// Counts live objects by exact name, such as "DeathAnimation(Clone)".
    /// </summary>
    protected static int Count(string name) { return Host.Objects.Count(o => o.name == name); }

    /// <summary>
    /// Compares by Euclidean distance within 0.001, so float rounding in the physics steps does not
    /// fail a test.
    /// </summary>
    protected static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }
}

public class MoveTests : SceneTest
{
    [Fact]
    public void BodyIsPushedTowardTheCursorAlongTheSurface()
    {
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        // One frame of push gives 300 × 0.02 × 0.02 = 0.12, so the expected velocity is (0, 0,
        // −0.12).
        Near(new Vector3(0f, 0f, -300f * 0.02f * 0.02f), Body.Rigidbody.velocity);
    }

    [Fact]
    public void NoForceOnceAtMaxVelocity()
    {
        Body.Rigidbody.velocity = new Vector3(10f, 0f, 0f);
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        // A starting speed of 10 along x stays exactly as it was, so no push was added on that
        // frame.
        Near(new Vector3(10f, 0f, 0f), Body.Rigidbody.velocity);
    }
}

public class JumpTests : SceneTest
{
    [Fact]
    public void LeftClickOnTheGroundJumpsAlongTheNormal()
    {
        Land();
        Host.Press(0);
        Host.Frame();
        // A single jump is expected to set velocity straight up to 5000.
        Near(new Vector3(0f, 5000f, 0f), Body.Rigidbody.velocity);
    }

    [Fact]
    public void NoJumpOffThePlanet()
    {
        // The first press is made while touching only the remote body. The second press comes
        // after the body has landed and then left the planet. The zero velocity at the end shows
        // that neither press jumped.
        GameScene.Collide(Body.gameObject, scene.Remote.GetComponentInChildren<PlayerBody>().gameObject);
        Host.Press(0);
        Host.Frame();
        Land();
        GameScene.Collide(Body.gameObject, scene.World, "OnCollisionExit");
        Host.Press(0);
        Host.Frame();
        Near(Vector3.zero, Body.Rigidbody.velocity);
    }

    [Fact]
    public void NoJumpWithinTheCooldown()
    {
        Land();
        Host.Press(0);
        Host.Frame(20);
        Host.Press(0);
        Host.Frame();
        // The second press, 20 frames after the first, leaves the first jump's 5000 unchanged.
        Near(new Vector3(0f, 5000f, 0f), Body.Rigidbody.velocity);
    }
}

public class FireTests : SceneTest
{
    [Fact]
    public void RightClickSpawnsAndLaunchesAMissile()
    {
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(1);
        Host.Frame();
        Missile missile = Object.FindObjectsOfType<Missile>().Single();
        // The missile's position minus one unit up lies 2 units from the body, checked to three
        // decimal places.
        Assert.Equal(2f, Vector3.Distance(missile.transform.position - Vector3.up, Body.GetPosition()), 3);
        Assert.Equal(50f, missile.PlanetRadius);
        // One frame at 1000 × 0.02 gives a speed of 20 along the missile's own forward direction.
        Near(missile.transform.forward * 1000f * 0.02f, missile.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void NoMissileWithinTheCooldownNorOffThePlanet()
    {
        // The first press has no cursor on the planet and spawns nothing. The press after 60
        // frames fires. The press 40 frames after that falls in the cooldown, so exactly one
        // missile exists.
        Host.Press(1);
        Host.Frame(60);
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(1);
        Host.Frame(40);
        Host.Press(1);
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<Missile>());
    }

    [Fact]
    public void MissileFallsTowardThePlanetUntilItReachesTheGround()
    {
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(1);
        Host.Frame();
        Missile missile = Object.FindObjectOfType<Missile>();
        Vector3 launched = missile.GetComponent<Rigidbody>().velocity;
        Host.Frame();
        // One frame changes the velocity by Gravity × 0.02 toward the world origin, along the
        // missile's position direction.
        Near(launched - missile.transform.position.normalized * missile.Gravity * 0.02f, missile.GetComponent<Rigidbody>().velocity);
        // A height of 49.9 is under the 50 PlanetRadius asserted above, so on the next frame the
        // missile should be gone.
        missile.transform.position = new Vector3(0f, 49.9f, 0f);
        Host.Frame();
        Assert.Empty(Object.FindObjectsOfType<Missile>());
    }
}

public class MissileHitTests : SceneTest
{
    MeshRenderer[] Renderers { get { return scene.Local.GetComponentsInChildren<MeshRenderer>(); } }

    [Fact]
    public void HitKillsThenRespawnsAtAStartPosition()
    {
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(1);
        Host.Frame();
        GameScene.Collide(Object.FindObjectOfType<Missile>().gameObject, Body.gameObject);
        Assert.Empty(Object.FindObjectsOfType<Missile>());
        // On the hit, the missile vanishes and every renderer of the local player turns off at
        // once.
        Assert.All(Renderers, r => Assert.False(r.enabled));
        Host.Frame(155);
        // After 155 frames the player stands on one of the NetworkStartPosition points and is
        // visible again. The death animation lasts until somewhere within the next 25 frames.
        Assert.Contains(scene.Local.transform.position, Object.FindObjectsOfType<NetworkStartPosition>().Select(p => p.transform.position));
        Assert.All(Renderers, r => Assert.True(r.enabled));
        Assert.Equal(1, Count("DeathAnimation(Clone)"));
        Host.Frame(25);
        Assert.Equal(0, Count("DeathAnimation(Clone)"));
    }

    [Fact]
    public void SecondHitWhileDeadStartsNoSecondDeath()
    {
        scene.Local.OnMissileHit();
        Host.Frame(100);
        // This second hit lands 100 frames into the first death, before the 155-frame respawn, and
        // must not start another animation.
        scene.Local.OnMissileHit();
        Assert.Equal(1, Count("DeathAnimation(Clone)"));
    }

    [Fact]
    public void WithNoStartPositionRespawnsAtTheOrigin()
    {
        // With every start position destroyed, the respawn is expected to fall back to the origin.
        foreach (NetworkStartPosition start in Object.FindObjectsOfType<NetworkStartPosition>()) {
            Object.Destroy(start.gameObject);
        }
        scene.Local.OnMissileHit();
        Host.Frame(155);
        Near(Vector3.zero, scene.Local.transform.position);
    }
}

public class StunTests : SceneTest
{
    void TouchHead(string part)
    {
        // Single throws unless exactly one of the remote's child colliders has this name.
        Collider other = scene.Remote.transform.GetComponentsInChildren<Collider>().Single(c => c.gameObject.name == part);
        // Delivers the remote collider to the local head as if it had entered the head's trigger.
        scene.Local.GetComponentInChildren<PlayerHead>().gameObject.SendMessage("OnTriggerEnter", other);
    }

    [Fact]
    public void BodyInTheHeadStunsAndTheMeterRunsDownThenReleases()
    {
        TouchHead("Body");
        Image meter = scene.Local.GetComponentInChildren<Image>();
        Host.Frame(75);
        // Half full after 75 frames fits a drain over about 150 frames. The check at 155 frames
        // leaves slack before expecting empty and movement again.
        Assert.Equal(0.5f, meter.fillAmount, 2);
        Host.Frame(80);
        Assert.Equal(0f, meter.fillAmount);
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        Assert.NotEqual(Vector3.zero, Body.Rigidbody.velocity);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnEarlierStunEndingReleasesNeitherALaterStunNorDeath(bool die)
    {
        TouchHead("Body");
        Host.Frame(100);
        // The second stun or the death starts at frame 100. By frame 160 the first stun's roughly
        // 150 frames have passed, yet the body must still not move.
        if (die) scene.Local.OnMissileHit(); else TouchHead("Body");
        Host.Frame(60);
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        Assert.Equal(Vector3.zero, Body.Rigidbody.velocity);
    }

    [Fact]
    public void WhileStunnedClicksAndCursorMoveNothing()
    {
        TouchHead("Body");
        Land();
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(0);
        Host.Press(1);
        Host.Frame();
        // While stunned, a landed body with cursor and both buttons pressed neither moves nor
        // fires.
        Assert.Equal(Vector3.zero, Body.Rigidbody.velocity);
        Assert.Empty(Object.FindObjectsOfType<Missile>());
    }

    [Fact]
    public void OnlyAPlayerBodyStuns()
    {
        // Touching the head with the remote head, not its body, leaves movement working.
        TouchHead("Head");
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        Assert.NotEqual(Vector3.zero, Body.Rigidbody.velocity);
    }

    [Fact]
    public void OwnHeadAndBodyCollidersIgnoreEachOther()
    {
        Assert.True(Physics.GetIgnoreCollision(Body.GetComponent<Collider>(), scene.Local.GetComponentInChildren<PlayerHead>().GetComponent<Collider>()));
    }
}

public class PlayerViewTests : SceneTest
{
    [Fact]
    public void HeadAndUiFollowTheBodyAndFaceTheCursor()
    {
        // This places the body at z = 50.5, just outside the 50-unit radius on the +z side.
        Body.transform.position = new Vector3(0f, 0f, 50.5f);
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        Transform head = scene.Local.GetComponentInChildren<PlayerHead>().transform;
        Transform ui = scene.Local.GetComponentInChildren<PlayerUI>().transform;
        RaycastHit hit;
        // Casting from the local camera through the same screen point finds the cursor's spot on
        // the planet. The head should face that spot.
        Physics.Raycast(scene.Local.GetComponentInChildren<Camera>().ScreenPointToRay(GameScene.PlanetOnScreen), out hit);
        // Head and UI are expected 1.3 units farther out along the same axis, with the UI's up
        // pointing outward along +z.
        Near(new Vector3(0f, 0f, 51.8f), head.position);
        Near((hit.point - head.position).normalized, head.forward);
        Near(new Vector3(0f, 0f, 51.8f), ui.position);
        Near(Vector3.forward, ui.up);
    }

    [Fact]
    public void LandingLeavesParticlesForTheirLifetime()
    {
        Land();
        // Single also checks that exactly one landing effect was spawned.
        GameObject particles = Host.Objects.Single(o => o.name == "LandingParticles(Clone)");
        Near(Body.GetPosition(), particles.transform.position);
        Near(Vector3.up, particles.transform.forward);
        Host.Frame(101);
        Assert.Equal(0, Count("LandingParticles(Clone)"));
    }

    [Fact]
    public void RemoteCopyDropsItsCameraAndTakesNoInput()
    {
        GameObject camera = scene.Remote.GetComponentInChildren<PlayerCamera>().gameObject;
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        Assert.DoesNotContain(camera, Host.Objects);
        Assert.Equal(Vector3.zero, scene.Remote.GetComponentInChildren<PlayerBody>().Rigidbody.velocity);
        // The remote head keeps facing +z, so the cursor did not turn it.
        Near(Vector3.forward, scene.Remote.GetComponentInChildren<PlayerHead>().transform.forward);
    }
}

public class PlanetTests : SceneTest
{
    Mesh Mesh { get { return scene.World.GetComponent<MeshFilter>().mesh; } }

    void Hit(Vector3 point)
    {
        ContactPoint contact = new ContactPoint { point = point };
        // Sends an upward impulse of 1000 with one contact point.
        scene.World.SendMessage("OnCollisionEnter", new Collision { impulse = new Vector3(0f, 1000f, 0f), contacts = new[] { contact } });
    }

    [Theory]
    [InlineData(0f)]
    [InlineData(10f)]
    public void HitRipplesOnlyVerticesWithinOneUnitUntilTheWavefrontPasses(float planetHeight)
    {
        // Raising the planet and the hit point together must give the same vertex results at both
        // heights.
        scene.World.transform.position = new Vector3(0f, planetHeight, 0f);
        Vector3[] before = Mesh.vertices;
        Hit(new Vector3(0f, 50f + planetHeight, 0f));
        Host.Frame();
        Near(new Vector3(0f, 45f, 0f), Mesh.vertices[0]);
        // Vertex 16 stays unchanged on the first frame.
        Near(before[16], Mesh.vertices[16]);
        // At WaveSpeed 2 the wavefront is 1.2 units out after 0.6 s, past the 1-unit ease.
        Host.Frame(29);
        Near(before[0], Mesh.vertices[0]);
    }

    [Fact]
    public void AfterTenSecondsTheMeshIsBackToItsFirstVertices()
    {
        Vector3[] before = Mesh.vertices;
        Hit(new Vector3(0f, 50f, 0f));
        // 501 frames is just past 10 s, and the vertex arrays must match exactly.
        Host.Frame(501);
        Assert.Equal(before, Mesh.vertices);
    }
}

public class DebugMoverTests : SceneTest
{
    [Fact]
    public void KeysPushTheRigidbody()
    {
        foreach (KeyCode key in new[] { KeyCode.Q, KeyCode.S, KeyCode.E }) Host.Hold(key, true);
        Host.Frame();
        // One frame of Q, S and E gives 0.04 per axis, with S negative on y.
        Near(new Vector3(0.04f, -0.04f, 0.04f), scene.Mover.velocity);
        foreach (KeyCode key in new[] { KeyCode.A, KeyCode.W, KeyCode.D }) Host.Hold(key, true);
        Host.Frame();
        // Also holding A, W and D leaves the velocity unchanged, so each opposing pair cancels
        // out.
        Near(new Vector3(0.04f, -0.04f, 0.04f), scene.Mover.velocity);
    }
}
