/*
 * Pushes the object's rigidbody while keys are held, with one key pair per axis.
 */
using UnityEngine;

public class TestMissile : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
        Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();
        // The push scales with mass and frame time, so acceleration is the same for any mass;
        // opposite keys cancel.
        var push = rb.mass * 100.0f * Time.deltaTime;
        var force = Vector3.zero;
        if (Input.GetKey(KeyCode.Q)) force.x += push;
        if (Input.GetKey(KeyCode.A)) force.x -= push;
        if (Input.GetKey(KeyCode.W)) force.y += push;
        if (Input.GetKey(KeyCode.S)) force.y -= push;
        if (Input.GetKey(KeyCode.E)) force.z += push;
        if (Input.GetKey(KeyCode.D)) force.z -= push;
        
        rb.AddForce(force);
	}
}  
