using UnityEngine;

public class rotate : MonoBehaviour {

	
	// Update is called once per frame
	void Update () {
		// Spins about the up axis at 20 degrees per second, at any frame rate.
		transform.Rotate (Vector3.up* Time.deltaTime * 20);
	}
}
