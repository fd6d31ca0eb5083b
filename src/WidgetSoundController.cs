/*
 * Plays the click and forbidden sounds through this object's AudioSource. The first instance to
 * start becomes the static instance that other code can call.
 */
using UnityEngine;

public class WidgetSoundController : MonoBehaviour {
	public static WidgetSoundController instance;
	private AudioSource audioSource;
	[SerializeField]private AudioClip btnClick;
	[SerializeField]private AudioClip btnForbid; 

	// Use this for initialization
	void Start () {
		if (instance == null) {
			instance = this;
		}
		this.audioSource = this.GetComponent<AudioSource> ();
	}

	public void playBtnClick(){
		this.audioSource.PlayOneShot (this.btnClick, 1.0f);
	}

	public void playBtnForbid(){
		this.audioSource.PlayOneShot (this.btnForbid,1.0f);
	}

}
