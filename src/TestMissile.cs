using UnityEngine;

/// <summary>
/// A debug mover: Q/A, W/S and E/D push the rigidbody along x, y and z with a force proportional to
/// its mass.
/// </summary>
public class TestMissile : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
        Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();
        // Multiplying by deltaTime makes the push per frame depend on the frame time.
        var j = rb.mass * 100.0f * Time.deltaTime;
        var d = new Vector3(0.0f, 0.0f, 0.0f);
        if (Input.GetKey(KeyCode.Q)) d.x += j;
        if (Input.GetKey(KeyCode.A)) d.x -= j;
        if (Input.GetKey(KeyCode.W)) d.y += j;
        if (Input.GetKey(KeyCode.S)) d.y -= j;
        if (Input.GetKey(KeyCode.E)) d.z += j;
        if (Input.GetKey(KeyCode.D)) d.z -= j;
        
        rb.AddForce(d);
	}
}  
