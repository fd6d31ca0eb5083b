/*
 * When the object starts, resets its local scale to one and sets its sprite's texture to bilinear
 * filtering.
 */
using UnityEngine;

public class ResizeSprite : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SpriteRenderer _sprite = GetComponent<SpriteRenderer>();
		transform.localScale = new Vector3(1f,1f,1f);
		_sprite.sprite.texture.filterMode = FilterMode.Bilinear;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
