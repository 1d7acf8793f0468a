/*
 * Gives access to the Camera component on the same object.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    public Camera GetCamera()
    {
        return GetComponent<Camera>();
    }
}
