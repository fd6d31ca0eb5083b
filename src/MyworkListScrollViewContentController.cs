/*
 * Builds a two-column grid of the images the user has edited, gathered from every category in
 * ApplicationModel, and opens the workshop canvas for an image when its button is clicked. Update
 * polls a static flag set by other code, builds the grid once and then clears the flag. A click
 * hands the chosen image over through ApplicationModel and ClickEventManagement and swaps canvases
 * by walking the transform hierarchy, so it depends on where this object sits.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;

public class MyworkListScrollViewContentController : MonoBehaviour {
    [SerializeField]
    //色板预制体
    private GameObject scrollItem;

    [SerializeField]
    //便签页预制体
    private GameObject bottomItem;

    private RectTransform rectTransform;

    void Start()
    {
    }
    void Update()
    {
        // Checked every frame; clearing the flag afterward makes the grid build once each time the
        // flag is set.
        if (ClickEventManagement.IsClickMyWorkScene)
        {
            
            rectTransform = this.GetComponent<RectTransform>();
            GetHasEditedImgList();
            ClickEventManagement.IsClickMyWorkScene = false;
        }
    }

    private void GetHasEditedImgList()
    {

        // Collected in category order, then in image order within each category; null entries are
        // skipped.
        List<ResourceImg> HasEditedImgList = new List<ResourceImg>();

        List<CateResource> allCateResource =  ApplicationModel.CateResourceList;
        foreach (CateResource c in allCateResource)
        {
            foreach(ResourceImg img in c.imgList)
            {
                if (img != null && img.HasEdited())
                {
                    HasEditedImgList.Add(img);
                }
            }
        }

        InitScrollContent(HasEditedImgList);
    }


    //初始化便签页
    void InitBottomNotePanle(int index) {

        GameObject bottomItemObject = Instantiate(bottomItem, transform, false);
        // Placed below the last row, e.g. index 4 gives y = -(4 / 2 * 499 + 58) = -1056.
        bottomItemObject.transform.localPosition = new Vector3(0, -(index / 2 * 499 + 58), 0);
    }


    //初始化滚动播放的图片
    void InitScrollContent(List<ResourceImg> HasEditedImgList)
    {
        Debug.Log("HasEditedImgList is" + JsonConvert.SerializeObject(HasEditedImgList));
        int i = 0;
        int totalCnt = HasEditedImgList.Count;
        // Each pass builds one row, uses one or two images and advances i by that many. Rows are
        // 499 units apart. With three images, row 0 sits at y -60, row 1 sits at -559, and the
        // content height grows to 1549.
        while (i < totalCnt)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, (i / 2 * 499) + 1050);
            
            GameObject scrollItemObject = Instantiate(scrollItem, transform, false);
            scrollItemObject.transform.localPosition = new Vector3(0, -(60 + (i / 2 * 499)), 0);
           
            //每一行做对应的方块
            if (i % 2 == 0 && ((i + 1) >= totalCnt))  
            {
                // A lone image in the last row, such as index 2 of 3, has no right partner, so the
                // row's second child is removed; the right-hand branch below is then skipped
                // because i has reached the count.
                Destroy(scrollItemObject.transform.GetChild(1).gameObject);   //scrollItem下面第二个方块
            }

            //每一行左右赋值
            if (i % 2 == 0)
            {
                //每一行第一个按钮
                ResourceImg currentshowImg = HasEditedImgList[i];
                Texture2D image = ApplicationModel.GetTex2dFromImg(HasEditedImgList[i]);
                Debug.Log("hasEditImg is " + HasEditedImgList[i].imageId);
                scrollItemObject.transform.FindChild("BtnLeft").transform.GetComponent<Image>().sprite =
                    Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
                // currentshowImg is a new local in each block, so each listener captures its own
                // image rather than the changing i.
                scrollItemObject.transform.FindChild("BtnLeft").transform.GetComponent<Button>().onClick.AddListener(() => OnImageHit(currentshowImg));
                i++;
            }
            if (i < totalCnt)
            {
                //每一行第二个按钮
                ResourceImg currentshowImg = HasEditedImgList[i];
                Texture2D image = ApplicationModel.GetTex2dFromImg(HasEditedImgList[i]);
                Debug.Log("hasEditImg is " + HasEditedImgList[i].imageId);
                scrollItemObject.transform.FindChild("BtnRight").transform.GetComponent<Image>().sprite =
                    Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
                scrollItemObject.transform.FindChild("BtnRight").transform.GetComponent<Button>().onClick.AddListener(() => OnImageHit(currentshowImg));
                i++;
            }
        }
        if (totalCnt > 0)
        {
            // Called with one more than the number of images, since i equals the count after the
            // loop; three images give index 4.
            InitBottomNotePanle(i + 1);
        }
    }

    /// <summary>
    /// Hands the clicked image to the workshop. It stores the image and its source in
    /// ApplicationModel, hides this canvas and clears the workshop's drawing surface. It then shows
    /// the workshop canvas and raises the flag that makes it initialize.
    /// </summary>
    private void OnImageHit(ResourceImg img)
    {
        Debug.Log("you are clicking!");
        if (img == null)
        {
            return;
        }
         
        Debug.Log("img data is "+ JsonConvert.SerializeObject(img));

        Debug.Log("you are pressing button....");
        //传出
        ApplicationModel.currentImg = img;
        ApplicationModel.workShopFrom = "MyWork";

        // Three parents up is the canvas hidden here, and its parent holds WorkShopCanvas; moving
        // this object in the hierarchy breaks both lookups.
        gameObject.transform.parent.parent.parent.gameObject.SetActive(false);    //MyWorkCanvas
        
        //新建画布加载
        GameObject newWorkObject = gameObject.transform.parent.parent.parent.parent.FindChild("WorkShopCanvas").FindChild("Mask").FindChild("Panel").
            FindChild("NewWorkPlace").gameObject;
        newWorkObject.GetComponent<RawImage>().texture = null;
        gameObject.transform.parent.parent.parent.parent.FindChild("WorkShopCanvas").gameObject.SetActive(true);  
        //场景初始化传入
        ClickEventManagement.IsClickWorkShopScene = true;
        ClickEventManagement.CanvasNameInCateScene = "myWork";
        Umeng.Analytics.PageEnd("MyWork");

    }

}
