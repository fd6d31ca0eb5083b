/*
 * Shares the current artwork as a watermarked JPG. A click takes the current texture and clears
 * faint watermark pixels, then blends the watermark onto the artwork's bottom-left corner. It
 * paints near-transparent black pixels white, saves the file and opens the ShareSDK platform list
 * with that file's path. The outcome of the share comes back through OnShareResultHandler.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using System;
using Umeng;


public class ShareViewController : MonoBehaviour
{
	public ShareSDK ssdk;
	public Button button;
	void Start () {
		// Registered in Start, before any click can happen, so every share result reaches the
		// handler.
		ssdk.shareHandler = OnShareResultHandler;
		//获取到组件Button
		this.button = GetComponent<Button> ();
		//为Button添加一个点击事件
		this.button.onClick.AddListener (OnShareClick);

		Texture2D background = Resources.Load<Texture2D>("Category/imageIcon/watermark");
		Debug.Log ("width is:"+background.width);
		Debug.Log ("height is:" + background.height);

	}
	
	// Update is called once per frame
	void Update () {
	
	}


	//添加水印
	public Texture2D AddWartermark(Texture2D background,Texture2D watermark){

		// The watermark sits at the origin, which is bottom-left in Unity texture coordinates, and
		// the loops cover only the watermark's width and height.
		int  posX = 0;
		int  posY = 0;
		//遍历图片信息
		for(int x=posX;x<watermark.width;++x){
			for(int y = posY;y<watermark.height;++y){
				Color bgColor = background.GetPixel (x,y);
				Color wtmColor = watermark.GetPixel (x-posX,y-posY);
				// Alpha is the blend weight: a black watermark pixel with alpha 0.5 over white
				// gives mid grey, and alpha 0 leaves the artwork unchanged.
				Color finalColor = Color.Lerp (bgColor,wtmColor,wtmColor.a);
				background.SetPixel (x, y, finalColor);
			}
		}
		// The background is changed in place and returned, so the caller's texture now holds the
		// watermark.
		background.Apply ();
		return background;
	}




	void OnShareClick(){
		// FileCreatorBytesForJpg adds .jpg to this name, so imgpath appends it as well to point at
		// the same file.
		string filename = "share"+DateTime.Now.ToString ("dd-MM-yy_hhmmss");
		string imgpath =  Application.persistentDataPath + "/" + filename + ".jpg";
		Texture2D cacheImage = ApplicationModel.GetCurrentText2d();
		Texture2D watermarkImage = Resources.Load<Texture2D>("Category/imageIcon/watermark");
		Color32[] waterPixels = watermarkImage.GetPixels32 ();
		Color32 whiteColor = Color.white;
		for (int i = 0; i < waterPixels.Length; i++) {
			// Any alpha below 80 out of 255 becomes fully transparent, so those pixels blend with
			// weight zero.
			if (waterPixels [i].a < 80) {
				waterPixels [i].r = 0;
				waterPixels [i].g = 0;
				waterPixels [i].b = 0;
				waterPixels [i].a = 0;
			}
		}

		watermarkImage.SetPixels32 (waterPixels);
		watermarkImage.Apply ();
		cacheImage = AddWartermark (cacheImage,watermarkImage);
		Color32[] cachePixels = cacheImage.GetPixels32 ();
		for (int i = 0; i < cachePixels.Length; i++) {
			// JPG drops alpha, so transparent black such as (0,0,0,0) is made opaque white instead
			// of showing as black.
			if (cachePixels [i].a < 40) {
				if (cachePixels [i].r + cachePixels [i].g + cachePixels [i].b == 0) {
					cachePixels [i] = whiteColor;
				}
			}
		}

		cacheImage.SetPixels32 (cachePixels);
		cacheImage.Apply ();
		PublicToolController.FileCreatorBytesForJpg(cacheImage.EncodeToJPG(),filename);

		ShareContent content = new ShareContent();
		content.SetImagePath(imgpath);
		content.SetShareType((int)ContentType.Image);
		ssdk.ShowPlatformList(null,content,100,100);
	
	}

	private void saveImageToLocal(string path){
		
			Texture2D theTexture=ApplicationModel.GetCurrentText2d();
			
			//获取文件信息
			byte[] bytes = theTexture.EncodeToJPG();
			try
			{
				//写数据
				File.WriteAllBytes(path, bytes);
			}
			catch(IOException ex)
			{
				print (ex);
			Debug.Log("save image error!"+ex);
		}
	}
	void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{

		Debug.Log ("OnShareResultHandler:"+state);
		if (state == ResponseState.Success)
		{
			print ("share successfully - share result :");
		}
		else if (state == ResponseState.Fail)
		{
			print ("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == ResponseState.Cancel) 
		{
			print ("cancel !");
		}
	}
}
