/*
 * Holds the current pencil colour, which starts as the first theme's first colour. Each change is
 * announced through a static event that carries the old and the new colour.
 */
using UnityEngine;

public class WorkShopManagerController : MonoBehaviour {

	public delegate void PencilColorChangeAction(Color from,Color to);

	public static event PencilColorChangeAction onPencilColorChanged;

	public static WorkShopManagerController instance;
	private Color CurrentPencilColor;
	void Awake(){
		if (instance == null) {
			instance = this;
		}
		Color color;
		ColorUtility.TryParseHtmlString(ApplicationModel.ColorThemes[0].Colors[0],out color);

		CurrentPencilColor = color;
	}

	public void DoShare(){
		Debug.Log ("share btn was clicked");
	}

	public void ChangePencilColorTo(Color newColor){
		//发布事件
		if (onPencilColorChanged != null) {
			onPencilColorChanged (CurrentPencilColor, newColor);
		}
		// Updated after the event is raised, so handlers receive the previous colour as from.
		CurrentPencilColor = newColor;

	}

	public Color GetPencilColor(){
		return CurrentPencilColor;
	}
    
    
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
