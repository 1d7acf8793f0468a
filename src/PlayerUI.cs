/*
 * Places a stun indicator above the player and drains its fill from full to empty over the stun
 * time, restarting on each new stun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour {
    Image StunImage;
    Transform CachedTransform;
    Coroutine stunStatusUpdate;

	void Awake () {
        CachedTransform = transform;
        StunImage = GetComponentInChildren<Image>();

	}

    public void SetPosition(Vector3 position)
    {
        CachedTransform.position = position;
    }

    public void SetNormal(Vector3 normal)
    {
        CachedTransform.up = normal;
    }

    public void SetStun(float stunTime)
    {
        if (stunStatusUpdate != null) StopCoroutine(stunStatusUpdate);
        stunStatusUpdate = StartCoroutine(UpdateStunStatus(stunTime));
    }

    IEnumerator UpdateStunStatus(float stunTime)
    {
        float start = Time.realtimeSinceStartup;
        while (start + stunTime > Time.realtimeSinceStartup) {
            // The fill falls linearly in real time: with stunTime 3, it is 0.5 after 1.5 s. The
            // loop can end above zero, so ClearStun sets it to empty.
            StunImage.fillAmount = 1f - (Time.realtimeSinceStartup - start) / stunTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public void ClearStun()
    {
        StunImage.fillAmount = 0f;
    }   
}
