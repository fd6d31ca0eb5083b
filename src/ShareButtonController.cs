/*
 * Button handlers on the share screen hide the share canvas and show the workshop or my-work
 * canvas beside it. They also record the choice in ClickEventManagement and end the "share"
 * analytics page.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareButtonController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GotoWorkShop(){
		//点击了workShop按钮  workShop场景已经打开  但是不要显示
		//关闭share场景
		Debug.Log("press button on workShop");
		this.transform.parent.gameObject.SetActive(false);
		// The canvas is looked up by name among the grandparent's children; if it is absent,
		// FindChild gives null and the call throws.
		this.transform.parent.parent.FindChild("WorkShopCanvas").gameObject.SetActive(true);
		ClickEventManagement.IsClickWorkShopScene = true;
		ClickEventManagement.CanvasNameInCateScene = "workShop";
		Umeng.Analytics.PageEnd("share");
	}

	public void GotoMyWork(){
		//点击了MyWork按钮
		Debug.Log("Press button on MyWork");
		ApplicationModel.isInGalleryTab = false;
		this.transform.parent.gameObject.SetActive(false);
		this.transform.parent.parent.FindChild("MyworkCanvas").gameObject.SetActive(true);
		ClickEventManagement.IsClickMyWorkScene = true;
		ClickEventManagement.CanvasNameInCateScene = "myWork";
		Umeng.Analytics.PageEnd("share");
	}

	public void SaveToDisk(){
		//保存到手机上
		Debug.Log("press button on disk");
	}

	public void GotoShare(){
		//分享到社交网络
		Debug.Log("press button on share");
	}
}
