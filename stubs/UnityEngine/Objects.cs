// A plain stand-in for the Unity engine: objects, components, transforms and behaviours.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            // Copies only the root's components, shallowly and with no children, unlike Unity,
            // which clones the whole hierarchy and repoints references inside it to the copies.
            foreach (Component component in original.components.Skip(1)) {
                copy.Add((Component)component.MemberwiseClone());
            }
            foreach (MonoBehaviour behaviour in copy.components.OfType<MonoBehaviour>().ToList()) {
                behaviour.Call("Awake");
            }
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (t > 0f) {
                Host.destroyAt.Add((Time.fixedTime + t, (GameObject)obj));
            } else {
                // Removed at once here, unlike Unity, which destroys at the end of the current
                // frame.
                DestroyImmediate(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            Host.scene.Remove(gameObject);
            gameObject.transform.SetParent(null);
        }

        public static T FindObjectOfType<T>() { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() { return Host.scene.SelectMany(o => o.components.OfType<T>()).ToArray(); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Add(transform);
            Host.scene.Add(this);
        }

        internal void Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Add(component);
            if (component is MonoBehaviour behaviour) behaviour.Call("Awake");
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
                behaviour.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent) {
                T component = t.GetComponent<T>();
                if (component != null) return component;
            }
            return default(T);
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// World positions that do not follow the parent, unlike Unity, where moving a parent moves
        /// its children.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 lossyScale { get { return localScale; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 up {
            get { return rotation * Vector3.up; }
            // Turns the current rotation by the change in up, unlike Unity, which sets rotation to
            // FromToRotation(Vector3.up, value).
            set { rotation = Quaternion.FromToRotation(up, value) * rotation; }
        }

        public void SetParent(Transform p)
        {
            if (parent != null) parent.children.Remove(this);
            parent = p;
            if (p != null) p.children.Add(this);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (position - this.position);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Call(string methodName, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Each yielded value waits one frame here, unlike Unity, where values such as
            // WaitForSeconds set the wait.
            if (routine.MoveNext()) Host.coroutines.Add((this, routine));
            return new Coroutine { routine = routine };
        }

        public void StopCoroutine(Coroutine routine)
        {
            Host.coroutines.Remove((this, routine.routine));
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
    }

    public class WaitForEndOfFrame
    {
    }
}
