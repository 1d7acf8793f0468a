/*
 * Raises OnStunned when a collider whose object is tagged PlayerBody enters this object's trigger,
 * and moves the object through the transform cached in Awake.
 */
using System;
using UnityEngine;

public class PlayerHead : MonoBehaviour
{
    public Action OnStunned;

    public Transform CachedTransform { get; private set; }

    private void Awake()
    {
        CachedTransform = transform;
    }

    /// <summary>
    /// Call only after Awake has run, because CachedTransform is unset before then.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        CachedTransform.position = position;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.tag != "PlayerBody")
            return;

        if (OnStunned != null)
            OnStunned();
    }
}
