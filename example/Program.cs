using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Runs each job once through frames, input and physics messages, and prints what it did.</summary>
static class Program
{
    static void Main()
    {
        Show("1. Move toward the cursor");
        GameScene scene = new GameScene();
        PlayerBody body = scene.Local.GetComponentInChildren<PlayerBody>();
        // (400, 300) is the centre of the stub camera's 800 x 600 screen, where ScreenPointToRay
        // follows the camera's forward axis.
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame(100);
        Show("body velocity after 2 s", body.Rigidbody.velocity, body.Rigidbody.velocity.magnitude);

        Show("2. Jump");
        scene = new GameScene();
        body = scene.Local.GetComponentInChildren<PlayerBody>();
        // The planet carries Planet, so PlayerBody counts as grounded before the click.
        GameScene.Collide(body.gameObject, scene.World);
        // Host.Frame clears pressed buttons at its end, so each Press is a one-frame click.
        Host.Press(0);
        Host.Frame();
        Show("body velocity after a left click on the ground", body.Rigidbody.velocity);
        Host.Press(0);
        Host.Frame();
        Show("after a second click within the cooldown", body.Rigidbody.velocity);

        Show("3. Fire");
        scene = new GameScene();
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(1);
        Host.Frame();
        Missile missile = Object.FindObjectOfType<Missile>();
        Show("missile place and velocity", missile.transform.position, missile.GetComponent<Rigidbody>().velocity);
        Host.Press(1);
        Host.Frame();
        Show("missiles after a second right click within the cooldown", Object.FindObjectsOfType<Missile>().Length);
        // Frames never move bodies, so the missile is placed by hand 49 units out, inside the
        // 50-unit planet.
        missile.transform.position = Vector3.up * 49f;
        Host.Frame();
        Show("missiles once it is within the planet's radius", Object.FindObjectsOfType<Missile>().Length);

        Show("4. Missile hit");
        scene = new GameScene();
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(1);
        Host.Frame();
        // Missile finds the PlayerController on the body's parent, the player root, then destroys
        // itself.
        GameScene.Collide(Object.FindObjectOfType<Missile>().gameObject, scene.Local.GetComponentInChildren<PlayerBody>().gameObject);
        Show("renderers on and death animations after the hit", scene.Local.GetComponentsInChildren<MeshRenderer>().Count(r => r.enabled), DeathAnimations());
        Host.Frame(155);
        Show("respawned at, renderers on", scene.Local.transform.position, scene.Local.GetComponentsInChildren<MeshRenderer>().Count(r => r.enabled));
        Host.Frame(25);
        Show("death animations after 3.5 s", DeathAnimations());

        Show("5. Stun");
        scene = new GameScene();
        Image meter = scene.Local.GetComponentInChildren<Image>();
        // The remote root's first child is Body, so the remote body's sphere collider is sent.
        scene.Local.GetComponentInChildren<PlayerHead>().gameObject.SendMessage("OnTriggerEnter", scene.Remote.GetComponentInChildren<Collider>());
        Host.Frame(75);
        Show("stun meter after 1.5 s", meter.fillAmount);
        Host.Frame(80);
        Show("stun meter after 3.1 s", meter.fillAmount);

        Show("6. Head and UI billboard");
        scene = new GameScene();
        Host.Point(GameScene.PlanetOnScreen);
        Host.Frame();
        Transform head = scene.Local.GetComponentInChildren<PlayerHead>().transform;
        Show("head place and facing", head.position, head.forward);
        Show("UI billboard up", scene.Local.GetComponentInChildren<PlayerUI>().transform.up);

        Show("7. Landing particles");
        scene = new GameScene();
        GameScene.Collide(scene.Local.GetComponentInChildren<PlayerBody>().gameObject, scene.World);
        Show("particle copies on landing", Copies("LandingParticles(Clone)"));
        // The copy is due at fixedTime 2. A 101st frame puts the summed 0.02 s steps past 2 even
        // if float rounding leaves 100 of them just short.
        Host.Frame(101);
        Show("after their lifetime", Copies("LandingParticles(Clone)"));

        Show("8. A remote copy");
        scene = new GameScene();
        GameObject camera = scene.Remote.GetComponentInChildren<PlayerCamera>().gameObject;
        Host.Point(GameScene.PlanetOnScreen);
        Host.Press(0);
        Host.Frame();
        Show("camera still in the scene, body velocity", Host.Objects.Contains(camera), scene.Remote.GetComponentInChildren<PlayerBody>().Rigidbody.velocity);

        Show("9. Ripple");
        scene = new GameScene();
        // Ring 0's 16 vertices all sit at the contact point (0, 50, 0), and index 16 starts the
        // next ring. Each read of vertices copies the current points.
        Mesh mesh = scene.World.GetComponent<MeshFilter>().mesh;
        ContactPoint contact = new ContactPoint { point = new Vector3(0f, 50f, 0f) };
        scene.World.SendMessage("OnCollisionEnter", new Collision { impulse = new Vector3(0f, 1000f, 0f), contacts = new[] { contact } });
        Host.Frame();
        Show("top vertex and the next ring's first vertex", mesh.vertices[0], mesh.vertices[16]);
        Host.Frame(500);
        Show("top vertex after 10 s", mesh.vertices[0]);

        Show("10. Debug mover");
        scene = new GameScene();
        // Held keys, unlike pressed buttons, stay down across frames until Hold(key, false) or a
        // reset.
        Host.Hold(KeyCode.Q, true);
        Host.Hold(KeyCode.S, true);
        Host.Frame(10);
        Show("velocity after Q and S held for 10 frames", scene.Mover.velocity);
    }

    static int Copies(string name)
    {
        // Copies are named after their prefab plus "(Clone)", and destroyed objects leave
        // Host.Objects.
        return Host.Objects.Count(o => o.name == name);
    }

    static int DeathAnimations()
    {
        return Copies("DeathAnimation(Clone)");
    }

    static void Show(string what, params object[] values)
    {
        // With no values this prints a "== " header; otherwise the values follow the label, joined
        // with commas.
        System.Console.WriteLine(values.Length == 0 ? "== " + what : "   " + what + ": " + string.Join(", ", values));
    }
}
