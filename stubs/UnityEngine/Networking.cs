// A plain stand-in for the Unity engine's networking module. One machine plays server and client,
// so a Command runs where it is called.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; set; }
    }

    public class NetworkStartPosition : MonoBehaviour
    {
    }

    public static class NetworkServer
    {
        public static void Spawn(GameObject obj) { }

        public static void Destroy(GameObject obj) { Object.Destroy(obj); }
    }

    public class CommandAttribute : System.Attribute
    {
    }
}
