/*
 * Asks Unity to aim for sixty frames per second when the object wakes.
 */
using UnityEngine;

public class SetTargetFrameRate : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Application.targetFrameRate = 60;
	}
	

	
}
