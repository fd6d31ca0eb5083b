/*
 * Shows the current picture on the share screen and saves a copy through ScreenshotManager,
 * followed by a short on-screen notice. Update polls a static flag to load the picture once.
 * SaveImageToDiskAlum starts the save, and both WriteImageEvent and the ImageSaved callback set
 * saved, which OnGUI draws as a label until a timer clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System.Collections;

public class NewShareController : MonoBehaviour {

    private RawImage rawImg;
    private Texture2D image;
    Texture2D shareImage;
    bool saved;
    Texture2D textBackground;
    string savedPath = "default";
    float infoBlurTime = 2.0f;
    private GUIStyle guiStyle = new GUIStyle();
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame; the flag is cleared once the texture is loaded, so this runs once
        // each time it is set.
        if (ClickEventManagement.IsClickShareScene)
        {
            image = ApplicationModel.GetCurrentText2d();
            rawImg = this.GetComponent<RawImage>();
            rawImg.texture = image;
            shareImage = ApplicationModel.GetCurrentText2d();
            ClickEventManagement.IsClickShareScene = false;
            Umeng.Analytics.PageBegin("share");
        }           
      
    }

    IEnumerator showSavedInfo()
    {
        yield return new WaitForSeconds(infoBlurTime);
        saved = false;
    }

    void OnGUI()
    {
        if (saved)
        {
            guiStyle.fontSize = 30; //设置字体的大小 
            guiStyle.normal.textColor = Color.black;//设置字体颜色
            GUI.backgroundColor = Color.blue;
  
            guiStyle.alignment = TextAnchor.UpperCenter;
            guiStyle.normal.background = textBackground;
            GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height / 2 + 500, 400, 100), "作品已经保存\n", guiStyle);
            GUI.backgroundColor = Color.yellow;
            // Started on every GUI pass while saved is true; the first timer to finish clears the
            // flag and hides the label.
            StartCoroutine(showSavedInfo());
        }
    }


    /// <summary>
    /// The handler is attached only while the controller is enabled, so a disabled controller
    /// receives no save callbacks.
    /// </summary>
    void OnEnable() { ScreenshotManager.OnImageSaved += ImageSaved; }
    void OnDisable() { ScreenshotManager.OnImageSaved -= ImageSaved; }

    /// <summary>
    /// 输出写图片事件与路径
    /// </summary>
    /// <returns></returns>
    IEnumerator WriteImageEvent()
    {
        yield return startWriteImage();
        saved = true;
    }

    IEnumerator startWriteImage() {

        string dateTime = DateTime.Now.ToString("dd-MM-yy_hhmmss");
        string fileName = "small_paint_" + dateTime;

        // Nearly transparent pure-black pixels become white before the JPG is saved: (0,0,0,40)
        // turns white, while (0,0,0,200) and (10,0,0,40) stay. The channel sum is computed as int,
        // so it cannot wrap.
        Color32[] pixels = shareImage.GetPixels32();
        Color overwriteColor = Color.white;

        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i].a < 80 && pixels[i].r + pixels[i].g + pixels[i].b == 0)
            {
                pixels[i] = overwriteColor;
            }
        }
        shareImage.SetPixels32(pixels);
        shareImage.Apply();
        ScreenshotManager.SaveImage(shareImage, fileName, "小涂鸦", "jpg");

        yield return null;
    }

    //截图保存在相册
    public void SaveImageToDiskAlum()
    {
        StartCoroutine(WriteImageEvent());
    }

    private void ImageSaved(string path)
    {
        saved = true;
        savedPath = path;
        
    }
}
