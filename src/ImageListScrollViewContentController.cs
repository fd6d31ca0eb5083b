/*
 * Builds a two-column scrolling grid of the current category's images and, when one is tapped,
 * hands it to the workshop canvas. Update rebuilds the grid only when
 * ClickEventManagement.IsClickImageListScene has been raised, laying out one row per pair of
 * images through InitScrollContent, InitPanelViaImageList and drawPanelBtn, then adding a bottom
 * panel. Images already on disk open the workshop at once. Thumbnails and placeholders show a
 * spinner and go through DownloadAndLoadScene, which either stores ApplicationModel.currentImg and
 * switches canvases or sets isNetError for OnGUI. Rows are 499 units apart, and rectTransform must
 * be fetched before any layout call uses it.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ImageListScrollViewContentController : MonoBehaviour {
	[SerializeField]
	private GameObject scrollItem;
	private RectTransform rectTransform;
	[SerializeField]
	private GameObject bottomItem;

	/// <summary>
	/// Number of images appended through the one-argument download path; its parity picks the left
	/// or right slot, and half of it gives the row.
	/// </summary>
	private int currentTotal;
	private bool isNetError;
	private bool IsFinishInit;
	/// <summary>
	/// Row most recently created by ShowLeftBtnViaImage; ShowRightBtnViaImage writes into it, so a
	/// right image must follow a left one.
	/// </summary>
	GameObject addPanel;
	GUIStyle guiStyle = new GUIStyle ();

	void Start () {
	}

	void Update () {
		Debug.Log ("update!!!");
        // Polled each frame; lowering the flag below makes the rebuild happen once per time it is
        // raised.
        if (ClickEventManagement.IsClickImageListScene)
        {
            DestoryChild (this.transform);
            // Fetched before InitScrollContent because the layout methods resize it.
            rectTransform = this.GetComponent<RectTransform> ();
            InitScrollContent();
            ClickEventManagement.IsClickImageListScene = false;

            Umeng.Analytics.PageBegin("imgList");
		}
	}

	IEnumerator LoadRestImage(){
		foreach (ResourceImg img in ApplicationModel.currentCategroy.imgList) {
			if (img.hasDownloaded) {
				continue;
			}
			yield return downSingleImageAndSet (img);
		}
	}

	/// <summary>
	/// On success saves the PNG-encoded texture under persistentDataPath as the image's path plus
	/// ".txt", marks it downloaded and places it: an even currentTotal opens a new row on the left,
	/// an odd one fills the right of that row. For example, currentTotal 4 makes a row at y -(60 +
	/// 2*499) = -1058. A failed request or an IOException leaves currentTotal unchanged.
	/// </summary>
	IEnumerator downSingleImageAndSet(ResourceImg img){
		if (img == null) {
			yield return null;
		}

		WWW www = new WWW(img.url);
		yield return www;
		if (www.error != null) {
			yield return null;
		} else {
			Texture2D texture = www.texture;
			string uuid = img.path;
			byte[] bytes = texture.EncodeToPNG();
			try {  
				File.WriteAllBytes (Application.persistentDataPath + "/" + uuid + ".txt", bytes);
				img.SetDownload();
				if(currentTotal%2 == 0){
					ShowLeftBtnViaImage (img);
				}else{
					ShowRightBtnViaImage (img);
				}
				currentTotal ++;
			}  
			catch (System.IO.IOException e)  {  
				print (e);  
			}  
		}
	}

	IEnumerator showSavedInfo(){
		yield return new WaitForSeconds (3);
		this.isNetError = false;
	}

	/// <summary>
	/// Runs on every GUI event while isNetError is set, so several showSavedInfo timers can be
	/// running; the first to finish clears the flag.
	/// </summary>
	void OnGUI(){
		if (this.isNetError) {
			guiStyle.fontSize = 34;
			guiStyle.normal.textColor = Color.black;
			guiStyle.alignment = TextAnchor.MiddleCenter;// 居中显示
			GUI.color = Color.black;
			GUI.Label (new Rect (Screen.width / 2 - 50, Screen.height / 2 - 300, 100, 80), "网络异常！", guiStyle);
			StartCoroutine (this.showSavedInfo());
		}
	}

	void InitScrollContent() {
		CateResource cate = ApplicationModel.currentCategroy;
        int totalHasDownloaded = 0;
		Debug.Log ("current category data is:" + JsonConvert.SerializeObject (cate));
		List<ResourceImg> available = new List<ResourceImg> ();
		// Every entry is counted whatever its download state, so totalHasDownloaded is simply the
		// list size.
		foreach(ResourceImg s in cate.imgList){
			available.Add (s);
            totalHasDownloaded += 1;
		}
		Debug.Log("thumbnailHasDownload and imgHasDownload count is:" + totalHasDownloaded);

		ResourceImg left = null;
		ResourceImg right = null;

		int i = 0;
		// With 5 images, i runs 0, 2, 4, giving rows 0 to 2 with row 2 holding only a left image,
		// and ends at 6, so the bottom panel lands at -(6/2*499 + 58) = -1555. An empty list makes
		// no row and puts the bottom panel at -58.
		for (; i < totalHasDownloaded; i+=2) {
			left = available [i];
			if (i + 1 < totalHasDownloaded) {
				right = available [i + 1];
			}
			Debug.Log ("left image is" + JsonConvert.SerializeObject (left));
			Debug.Log ("right image is" + JsonConvert.SerializeObject (right));

			InitPanelViaImageList (left, right, i / 2);
			left = null;
			right = null;
		}
		//设置最后底部的线
		InitBottomNotePanle (i);
	}

	/// <summary>
	/// Takes the image index just past the last pair from InitScrollContent and halves it to get
	/// the row below the last one.
	/// </summary>
	void InitBottomNotePanle(int index){
		GameObject panel = Instantiate(bottomItem, transform, false);
		panel.transform.localPosition = new Vector3 (0,  -(index / 2 * 499 + 58), 0);
	}

	void ShowLeftBtnViaImage(ResourceImg img){
		rectTransform.sizeDelta = new Vector2 (rectTransform.sizeDelta.x, (currentTotal / 2) * 499 + 1050);
		addPanel = Instantiate(scrollItem, transform, false);
		addPanel.transform.localPosition = new Vector3 (0,  -(60 + currentTotal / 2 * 499), 0);
		Texture2D texture = ApplicationModel.GetTex2dFromImg (img);
		addPanel.transform.FindChild ("BtnLeft").transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
		addPanel.transform.FindChild ("BtnLeft").transform.GetComponent<Button> ().onClick.AddListener (
		()=>{
		OnImageHit(img);
		});
	}

	void ShowRightBtnViaImage(ResourceImg img){
		Texture2D texture = ApplicationModel.GetTex2dFromImg (img);
		addPanel.transform.FindChild ("BtnRight").transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
		addPanel.transform.FindChild ("BtnRight").transform.GetComponent<Button> ().onClick.AddListener (
		()=>{
		OnImageHit(img);
		});
	}

	/// <summary>
	/// Gives a slot one of three looks: a downloaded image that opens the workshop directly, a
	/// thumbnail at 70% opacity with the spinner shown, or the bundled small placeholder, also
	/// dimmed with the spinner. The last two download on tap through OnImageHitThumbnail.
	/// </summary>
	void drawPanelBtn(GameObject panel , ResourceImg img , string btnName){
		Debug.Log (" is image has download: " + img.hasDownloaded);
		if (img.hasDownloaded) {
			Texture2D texture = ApplicationModel.GetTex2dFromImg (img);
			panel.transform.FindChild (btnName).transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
			panel.transform.FindChild (btnName).transform.GetComponent<Button> ().onClick.AddListener (()=>{
				OnImageHit(img);
			});
		} else if (img.thumbnailHasDownload) {
            //加载缩略图
            Texture2D texture = ApplicationModel.GEtTex2dThumbnailFromImg(img);
            panel.transform.FindChild (btnName).transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect(0,0,texture.width,texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
            panel.transform.FindChild (btnName).transform.GetComponent<Image>().color = new Color(1,1,1,0.7f);
			GameObject spinObj = panel.transform.FindChild (btnName).FindChild ("SpinBackground").gameObject;
			spinObj.SetActive (true);
			panel.transform.FindChild (btnName).transform.GetComponent<Button> ().onClick.AddListener (()=>{
                OnImageHitThumbnail(img , spinObj);
            });
        } else {
			Texture2D texture = Resources.Load<Texture2D>("Category/prefabImg/small_prefab");
			panel.transform.FindChild (btnName).transform.GetComponent<Image> ().sprite = Sprite.Create (texture, new Rect(0,0,texture.width,texture.height), new Vector2 (0.5f, 0.5f), 100.0f);
			panel.transform.FindChild (btnName).transform.GetComponent<Image>().color = new Color(1,1,1,0.7f);
            GameObject spinObj = panel.transform.FindChild (btnName).FindChild ("SpinBackground").gameObject;
			spinObj.SetActive (true);
			panel.transform.FindChild (btnName).transform.GetComponent<Button> ().onClick.AddListener (()=>{
                OnImageHitThumbnail(img , spinObj);
            });
		}

		// Whichever branch ran, the slot's ImageDataController gets the category id, the image id
		// and whether the full image or its thumbnail is on disk.
		panel.transform.FindChild (btnName).transform.GetComponent<ImageDataController> ().cid = ApplicationModel.currentCategroy.cid;
		panel.transform.FindChild (btnName).transform.GetComponent<ImageDataController> ().imageId = img.imageId;
		panel.transform.FindChild (btnName).transform.GetComponent<ImageDataController> ().isDownLoad = img.thumbnailHasDownload||img.hasDownloaded;
	}

	/// <summary>
	/// Puts the loading sprite on the spinner and shows its "spain" child before the download
	/// starts, so the tap has visible feedback until LoadUrlFail runs or the canvas switches.
	/// </summary>
	void OnImageHitThumbnail(ResourceImg img,GameObject spin){
		if (img == null) {
			return;
		}

		spin.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/loading-background");
		spin.transform.FindChild ("spain").gameObject.SetActive (true);
		Debug.Log ("you are clicking button!");
		StartCoroutine (DownloadAndLoadScene (img,"ImageList",spin));
	}

	//根据左右结构来设置imgList的样式
	void InitPanelViaImageList(ResourceImg left,ResourceImg right,int row){
		Debug.Log ("InitPanelViaImageList left is" + JsonConvert.SerializeObject (left) + "InitPanelViaImageList right is" + JsonConvert.SerializeObject (right));
		rectTransform.sizeDelta = new Vector2 (rectTransform.sizeDelta.x, row * 499 + 1050);
		GameObject panel = Instantiate(scrollItem, transform, false);
		panel.transform.localPosition = new Vector3 (0,  -(60 + row * 499), 0);

		if (left == null && right == null) {
			return;
		}

		if (left != null) {
			drawPanelBtn (panel, left , "BtnLeft");
		}

		if (right != null) {
			drawPanelBtn (panel, right , "BtnRight");
		} else if(right == null){
			// The row's second child is destroyed when there is no right image, which happens to
			// the last row when the image count is odd.
			Destroy (panel.transform.GetChild (1).gameObject);
		}
	}

	/** 
 	* 分三种情况，如果 img,url 为空  网络不通  请求成功 ，都要调用。 
 	*/
	public IEnumerator DownloadAndLoadScene(ResourceImg img, string workShopFrom ,GameObject spin)
	{
		if (workShopFrom == null) {
			workShopFrom = "ImageList";
		}
		yield return downSingleImageAndSet (img, workShopFrom, spin);
	}

	/// <summary>
	/// Saves through PublicToolController.FileCreatorBytes under the image's path and marks the
	/// image downloaded. A request error or an IOException from saving counts as failure and leads
	/// to LoadUrlFail; success leads to LoadUrlSuccess.
	/// </summary>
	public IEnumerator downSingleImageAndSet(ResourceImg img, string workShopFrom ,GameObject spin){
		bool isLoadSuccess = false;

		if (img == null) {
			isLoadSuccess = false;
			yield return LoadUrlFail (img, workShopFrom, spin);
			yield return null;
		}

		WWW www = new WWW(img.url);
		Debug.Log ("download image is " + img.url);
		yield return www;
		if (www.error != null) {
			Debug.Log ("www error!");
			LoadUrlFail (img, workShopFrom, spin);
			isLoadSuccess = false;
		} else {
			Texture2D texture = www.texture;
			string uuid = img.path;
			byte[] bytes = texture.EncodeToPNG();
			try {  
				PublicToolController.FileCreatorBytes (bytes, uuid);
				img.SetDownload ();
                Debug.Log("try load url success");
                isLoadSuccess = true;
			} catch (System.IO.IOException e)  {  
				print (e);  
				isLoadSuccess = false;
			}  
		}
		if (isLoadSuccess) {
			yield return LoadUrlSuccess (img, workShopFrom);
		} else {
			yield return LoadUrlFail (img, workShopFrom, spin);
		}
	}

	/** 
	 * 设置单图模型的之后，将现在的信息转载到模型当中去
	 */ 
	void OnImageHit(ResourceImg img){
		Debug.Log ("you are clicking button!");

		if (img == null) {
			return;
		}
		Debug.Log ("img data is " + JsonConvert.SerializeObject (img));
		Debug.Log ("you are pressing button....");
		// Every listener that calls this is attached only after its image is marked downloaded, so
		// no request is made here.
		ApplicationModel.currentImg = img;
		ApplicationModel.workShopFrom = "ImageList";
		GoToWorkShop ();
	}

	/** 
	 * 需要渲染默认小图标，展示网络异常。
	 */
	IEnumerator LoadUrlFail(ResourceImg img, string workShopFrom ,GameObject spin){
		Debug.Log ("load load load url fail!!!");
		yield return new WaitForSeconds (1);
		spin.transform.GetComponent<Image> ().sprite = Resources.Load<Sprite>("Image/preLoading-downLoad");
		spin.transform.FindChild ("spain").gameObject.SetActive (false);
		this.isNetError = true;
		yield return null;
	}

	/** 
	 * 设置当前图片，跳转到工作页面use下载，而不是发送url .
	 */
	IEnumerator LoadUrlSuccess(ResourceImg img, string workShopFrom){
		Debug.Log ("load load load load url success");
		ApplicationModel.currentImg = img;
		ApplicationModel.workShopFrom = workShopFrom;
		GoToWorkShop ();
		yield break;
	}

	/** 
	 * 先隐藏自己，再把工作室显示了
	 */
	void GoToWorkShop(){
		//隐藏自己
		this.transform.parent.parent.parent.gameObject.SetActive(false);

		//清空new work space.
		this.transform.parent.parent.parent.parent.FindChild ("WorkShopCanvas").FindChild ("Mask").FindChild ("Panel").FindChild ("NewWorkPlace").GetComponent<RawImage>().texture = null;

		// The ancestor three levels up is this list's canvas, hidden above; its parent holds
		// WorkShopCanvas, which is shown after its NewWorkPlace texture has been emptied.
		this.transform.parent.parent.parent.parent.FindChild ("WorkShopCanvas").gameObject.SetActive(true);
        ClickEventManagement.IsClickWorkShopScene = true;
        ClickEventManagement.CanvasNameInCateScene = "myWork";

		Umeng.Analytics.PageEnd("imgList");
	}

	//清空下面所有的节点，标准流程
	void DestoryChild(Transform transform){
		foreach(Transform child in transform){
			Destroy (child.gameObject);
		}
	}
}
