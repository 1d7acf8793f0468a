// A plain stand-in for the Unity engine's UI module.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1f;
    }
}
