/*
 * Starts Umeng analytics and the "start" level once per app run; the static flag skips this when
 * the component wakes again.
 */
using UnityEngine;
using Umeng; 
public class UmengShareController : MonoBehaviour {
	static public bool hasInit = false;
	void Awake(){
		if (!hasInit) {
			hasInit = true;
			Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "all");
			GA.StartLevel("start");
		}


	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void StartLevel(string level){
		GA.StartLevel (level);	
	}



}
