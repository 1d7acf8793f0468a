/*
 * Marks the planet object and reports its world position.
 */
using UnityEngine;

public class Planet : MonoBehaviour
{
    public Vector3 GetPosition()
    {
        return transform.position;
    }
}
