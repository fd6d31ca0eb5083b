/*
 * Animates the loading screen's progress bar while NetWorkRequest.DownloadInfoAndImgOnLoading
 * runs, then loads the "CateList" scene. Start keeps the first instance in the static field and
 * starts that download. Until isFinishLoadInfo is set, only a two-second timeout can end the wait.
 * After that, the bar follows elapsed time when more than 20 items are expected, or the
 * IncreseDownloadCnt count otherwise, and reaching the end starts waitTimeAndLoadSence.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class LoadingPageProgressBarController : MonoBehaviour {
	//动画
	public static LoadingPageProgressBarController instance;
	float loadingPrecentage;

	//下载状态
	public int totalCntToDownload;
	int currentDownloadCnt = 0;

	//加载场景消耗的时间
	float timeEsplated= 0.0f;

	//这是为了结束用的。
	Coroutine _coroutine;

	//计算总的图的数量
	int totaltotalCntToDownload = 0;

	public bool isFinishLoadInfo = false;

	bool isLoadingScene = false;

	private RectTransform maskTransform;
	private int progressBarStartPosX = 40;
	private int progressBarPosXCurrent = 40;
	private int progressBarStopPosX = 528;
	private float maxWaitTime = 2;
	
	void Start () {

		//去掉单例，这个不是单例模式，但是。 需要将自己声明成静态的。
		if(instance == null) {
			instance = this;
		}

		timeEsplated = 0.0f;
		Debug.Log ("name:"+ this.name);
		maskTransform = this.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<RectTransform> ();
		Debug.Log ("total Cnt To Download :" + totalCntToDownload);
		_coroutine = StartCoroutine(NetWorkRequest.DownloadInfoAndImgOnLoading());	
	}

	public void IncreseDownloadCnt(){
		currentDownloadCnt += 1;
	}


	/// <summary>
	/// Called every frame once the bar is full; isLoadingScene lets only the first call wait, stop
	/// the download coroutine, call RestorePerfab and load the scene.
	/// </summary>
	IEnumerator waitTimeAndLoadSence(float waitInSeconds , string sceneName) {       
		this.transform.GetChild(1).GetComponent<Text>().text = "加载素材完成^o^";
		if (isLoadingScene) {
			yield break;
		}
		isLoadingScene = true;
		Debug.Log ("after reload data is:" + JsonConvert.SerializeObject(ApplicationModel.CateResourceList));
		yield return new WaitForSeconds (waitInSeconds);
		StopCoroutine (_coroutine);

		ApplicationModel.RestorePerfab ();
		SceneManager.LoadScene (sceneName);
	}

	void Update () {

		timeEsplated += Time.deltaTime;

		//先要判断一下是否加载完成了cate， 完成了就开始加载
		if (isFinishLoadInfo) {
			this.transform.GetChild(1).GetComponent<Text>().text = "正在下载资源...";
			if(totalCntToDownload > 20){
				//设置一下起点
				if(maskTransform.anchoredPosition.x <= progressBarPosXCurrent ){
					maskTransform.anchoredPosition = new Vector2 (progressBarPosXCurrent  , maskTransform.anchoredPosition.y);
				}
				// At 1.0 s this gives 1.1 / 2.0001 ≈ 0.55 and x = 40 + 268 = 308; the end is
				// reached after about 1.9 s.
				float distanceToEnd = (timeEsplated+0.1f) / (maxWaitTime + 0.0001f);
				if(distanceToEnd < 1){
					progressBarPosXCurrent = this.progressBarStartPosX + (int)(distanceToEnd * (progressBarStopPosX - progressBarStartPosX));
				}else if(distanceToEnd >= 1|| timeEsplated > maxWaitTime){
					this.progressBarPosXCurrent =progressBarStopPosX;
					StartCoroutine(waitTimeAndLoadSence(0.5f ,"CateList"));
				}
			}else{
				//设置一下起点
				if(maskTransform.anchoredPosition.x <= progressBarPosXCurrent ){
					maskTransform.anchoredPosition = new Vector2 (progressBarPosXCurrent  , maskTransform.anchoredPosition.y);
				}

				// After the timeout, the count is forced to the total so that the fraction below
				// finishes the bar.
				if(timeEsplated > maxWaitTime ){
					this.currentDownloadCnt = totalCntToDownload;
				}
				// With 4 of 10 done this gives 4.1 / 10.0001 ≈ 0.41 and x = 40 + 200 = 240. A
				// total of 0 gives 1000, ending at once.
				float distanceToEnd = (currentDownloadCnt+0.1f) / (totalCntToDownload + 0.0001f);
				if(distanceToEnd < 1){
					progressBarPosXCurrent = this.progressBarStartPosX + (int)(distanceToEnd * (progressBarStopPosX - progressBarStartPosX));
				}else if(distanceToEnd >= 1){
					this.progressBarPosXCurrent =progressBarStopPosX;
					StartCoroutine(waitTimeAndLoadSence(0.5f ,"CateList"));
				}
			}
		} else {
			if(timeEsplated > maxWaitTime ){
				//强制赋值然后结束
				progressBarPosXCurrent=progressBarStopPosX;
				maskTransform.anchoredPosition = new Vector2 (progressBarPosXCurrent , maskTransform.anchoredPosition.y);
				StartCoroutine(waitTimeAndLoadSence(0.5f ,"CateList"));
			}

			if(ApplicationModel.isFirstLoad){
				this.transform.GetChild(1).GetComponent<Text>().text = "第一次加载资源，请耐心等待^o^";
			}else{
				this.transform.GetChild(1).GetComponent<Text>().text = "正在加载资源信息...";
			}
		}

	}

}
