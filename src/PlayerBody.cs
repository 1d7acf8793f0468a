/*
 * Tracks whether the body rests on an object carrying Planet, using collision enter and exit
 * messages, and calls OnHitGround on each landing. Collisions with anything else leave the flag
 * unchanged.
 */
using System;
using UnityEngine;

public class PlayerBody : MonoBehaviour
{
    public Action OnHitGround;

    public Transform CachedTransform { get; private set; }

    public Rigidbody Rigidbody { get; private set; }

    private bool touchingGround;

    private void Awake()
    {
        // Set in Awake so Rigidbody and GetPosition work before any Start or collision message.
        CachedTransform = transform;
        Rigidbody = GetComponent<Rigidbody>();
    }

    public Vector3 GetPosition()
    {
        return CachedTransform.position;
    }

    public bool IsTouchingGround()
    {
        return touchingGround;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<Planet>() == null)
            return;

        touchingGround = true;
        if (OnHitGround != null)
            OnHitGround();
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.GetComponent<Planet>() != null)
            touchingGround = false;
    }
}
