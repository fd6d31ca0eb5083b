/*
 * Turns the object about its forward axis by -1000 degrees per second.
 */
using UnityEngine;

public class SpinAnimationController : MonoBehaviour {
	private float speed = 1000;
	
	void FixedUpdate () {
		transform.Rotate(Vector3.forward,-speed *  Time.deltaTime);
	}
}
