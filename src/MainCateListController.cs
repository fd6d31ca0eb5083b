/*
 * Builds the vertical list of categories from ApplicationModel.CateResourceList when it starts and
 * opens the image list for the one tapped. Each category gets a panel 1130 units below the
 * previous one, showing its head image when ShouldShow returns true or a bundled large placeholder
 * otherwise, and a bottom panel follows the last. A tap records the category, clears the old image
 * rows, swaps canvases and raises IsClickImageListScene, which the image list polls in order to
 * rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class MainCateListController : MonoBehaviour {

	//这样你就可以在unity的场景编辑器中改变其值
	[SerializeField]
	private GameObject scrollItem;
	private RectTransform rectTransform;

	[SerializeField]
	private GameObject bottomItem;
	private float epochTime;

	void Awake(){
		epochTime = Time.realtimeSinceStartup;
	}
	
	void Start () {
		Debug.Log ("cateList canvas start !!!!!!");
		Debug.Log ("cate start!!!!");

		rectTransform = GetComponent<RectTransform>();

		//获取刷新数据
		GetCateListNames();

		Umeng.Analytics.PageBegin("cateList");
	}
	
	void Update () {

	}

	void GetCateListNames () {
		int index = 0;
		// Every category gets a panel, shown or not, so index equals its position. With 3
		// categories, panels sit at y -618, -1748 and -2878, the content height ends at 3*1130 +
		// 680 = 4070, and the bottom panel sits at -3435.
		foreach(CateResource cate in ApplicationModel.CateResourceList){ 
			if (cate.ShouldShow() == false) {
				Debug.Log ("*****should show  cate name is:" + cate.name);
				InitScrollPanelViaCate (cate, index , false);
			} else {
				InitScrollPanelViaCate (cate, index , true);
			}
			Debug.Log (" show cate name is" + cate.name);
			index++;		
		}
		InitBottomNotePanle (index);
	}

	//设置最后底部的线
	void InitBottomNotePanle(int index){
		GameObject panel = Instantiate(bottomItem, transform, false);
		panel.transform.localPosition = new Vector3 (0, -(index * 1130 + 45), 0);
	}

	void InitScrollPanelViaCate(CateResource cate , int index , bool isShow){
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, (index + 1) * 1130 + 680);
		GameObject panel = Instantiate(scrollItem, transform, false);
		panel.transform.localPosition = new Vector3 (0, -(index * 1130 + 618), 0);

		if (isShow) {
			Texture2D texture = ApplicationModel.GetTex2dFromImg (cate.headImg);
			panel.transform.FindChild ("Image").transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
		} else {
			Texture2D texture = Resources.Load<Texture2D>("Category/prefabImg/large_prefab");
			panel.transform.FindChild ("Image").transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
		}

		panel.GetComponent<CateDataController> ().cid = cate.cid;
		// Records whether the head image is on disk, independently of ShouldShow.
		panel.GetComponent<CateDataController> ().isDownLoad = cate.headImg.hasDownloaded;

		//设置底部的
		panel.transform.FindChild ("BottomPanel").FindChild ("Text").transform.GetComponent <Text> ().text = cate.name;
		panel.GetComponent<Button> ().onClick.AddListener (
			() => {
				OnCateHit(cate);
			});
	}

	void OnCateHit(CateResource cate){
		ApplicationModel.currentCategroy = cate;

		//先清空内容面板中所有的图片panel
		DestoryChild (this.transform.parent.parent.parent.parent.GetChild (1).GetChild (0).GetChild (0).GetChild (0));
		Debug.Log ("content is:" + this.transform.parent.parent.parent.parent.GetChild(1).GetChild(1).GetChild(0).GetChild(0));

		//设置当前图片界面为false  顶部canvas的index 为2 
		this.transform.parent.parent.parent.gameObject.SetActive (false);

		//线显示图片
		this.transform.parent.parent.parent.parent.FindChild ("ImglistCanvas").gameObject.SetActive (true);
        //显示之后调用按钮初始化
        ClickEventManagement.IsClickImageListScene = true;
        ClickEventManagement.CanvasNameInCateScene = "imgList";

			Umeng.Analytics.PageEnd("cateList");
	}

	//清空下面所有的节点，标准流程
	void DestoryChild(Transform transform){
		foreach(Transform child in transform){
			Destroy (child.gameObject);
		}
	}
}
