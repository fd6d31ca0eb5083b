/*
 * Fades a button's image to the inverse of each new pencil colour over 0.25 seconds. It listens to
 * WorkShopManagerController's colour event only while enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TopBannerBtnColorController : MonoBehaviour {
	private Image btnImg;
	private float colorChangeTime = 0.25f;
	// Use this for initialization
	void Start () {
		this.btnImg = this.GetComponent<Image> ();
	}

	void OnEnable(){
		WorkShopManagerController.onPencilColorChanged += ChangeBtnImgColor;
	}

	void OnDisable(){
		WorkShopManagerController.onPencilColorChanged -= ChangeBtnImgColor;
	}

	/// <summary>
	/// Each channel is mirrored, so (0.2, 0.6, 1) becomes (0.8, 0.4, 0); alpha is always 1.
	/// </summary>
	Color InvertColor(Color origin){
		return new Color (1.0f - origin.r,1.0f - origin.g,1.0f - origin.b);
	}

	void ChangeBtnImgColor(Color from,Color to){
		StartCoroutine (changeBtnImgColor (InvertColor(from),InvertColor(to)));
	}

	IEnumerator changeBtnImgColor(Color from,Color to){
		float eslapedTime = 0;
        while (eslapedTime < colorChangeTime)
        {
            eslapedTime += Time.deltaTime;
        
			// Lerp clamps the ratio, so an overshoot on the last frame still gives the target
			// colour.
			this.btnImg.color = Color.Lerp (from, to, eslapedTime / colorChangeTime);
            yield return null;
        }
        this.btnImg.color = to;
	}
	
}
