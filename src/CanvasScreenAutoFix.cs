/*
 * Keeps the ratio of the screen's width to the 1080-wide design, set when the object wakes, for
 * scripts that place things in screen pixels.
 */
using UnityEngine;

public class CanvasScreenAutoFix : MonoBehaviour {

	public static CanvasScreenAutoFix instance;

	private static float DESIGN_WIDTH = 1080.0f;

	public float scaleRatio = 1.0f;

	void Awake () {
		instance = this;
		scaleRatio = Screen.width / DESIGN_WIDTH;
	}
}
