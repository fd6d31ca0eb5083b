/*
 * Fills this object's Text with the current category name once, on start.
 */
using UnityEngine;

public class ImageListTopBannerTextController : MonoBehaviour {
	private UnityEngine.UI.Text text;

	void Start () {
		text = this.GetComponent<UnityEngine.UI.Text> ();
		text.text = ApplicationModel.GetCurrentCateName ();
	}

	void Update () {
	}
}
