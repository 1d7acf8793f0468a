// A plain stand-in for the Unity engine: the host loop, which plays Unity's part. It runs frames,
// gives input, stores prefabs and resets the scene, time and input.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<(MonoBehaviour, IEnumerator)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static List<(float, GameObject)> destroyAt = new List<(float, GameObject)>();

        public static IReadOnlyList<GameObject> Objects { get { return scene; } }

        /// <summary>Each frame: time moves by 0.02 s, Start once, FixedUpdate, Update, coroutine steps,
        /// due destroys, and pressed buttons are released.</summary>
        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++) {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.realtimeSinceStartup += Time.deltaTime;
                List<MonoBehaviour> behaviours = Object.FindObjectsOfType<MonoBehaviour>().ToList();
                foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                foreach (string message in new[] { "FixedUpdate", "Update" }) {
                    foreach (MonoBehaviour behaviour in behaviours.Where(b => scene.Contains(b.gameObject))) {
                        behaviour.Call(message);
                    }
                }
                foreach ((MonoBehaviour, IEnumerator) coroutine in coroutines.ToList()) {
                    if (!scene.Contains(coroutine.Item1.gameObject) || !coroutine.Item2.MoveNext()) coroutines.Remove(coroutine);
                }
                foreach ((float, GameObject) due in destroyAt.Where(d => d.Item1 <= Time.fixedTime).ToList()) {
                    destroyAt.Remove(due);
                    Object.DestroyImmediate(due.Item2);
                }
                Input.buttonsDown.Clear();
            }
        }

        public static void Press(int button) { Input.buttonsDown.Add(button); }

        public static void Hold(KeyCode key, bool held)
        {
            if (held) Input.keysHeld.Add(key); else Input.keysHeld.Remove(key);
        }

        public static void Point(Vector3 screenPoint) { Input.mousePosition = screenPoint; }

        /// <summary>Stores a prefab under a Resources path; it leaves the scene.</summary>
        public static void Store(string path, GameObject prefab)
        {
            scene.Remove(prefab);
            Resources.assets[path] = prefab;
        }

        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            destroyAt.Clear();
            Resources.assets.Clear();
            Physics.ignored.Clear();
            Input.buttonsDown.Clear();
            Input.keysHeld.Clear();
            Input.mousePosition = Vector3.zero;
            Time.fixedTime = 0f;
            Time.realtimeSinceStartup = 0f;
        }
    }
}
