/*
 * Fetches category, image and color-theme data from the URLs held in ApplicationModel, merges it
 * into ApplicationModel.CateResourceList, and downloads images to local files. Each network step
 * is a coroutine that yields its WWW request and then a nested parsing coroutine, so callers must
 * run it with StartCoroutine or yield it from another coroutine. JSON responses are deserialized
 * into the small envelope classes here, and only a msg of "ok" leads to a merge. Merging matches
 * categories by cid and images by imageId, adding what is new and updating changed fields. When a
 * file path changes, merging clears the matching download flags, which the download loops check.
 */
using System.IO;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Envelope of the category list response; data holds name and cid pairs, and GetCategoryCidList
/// acts on it only when msg equals "ok".
/// </summary>
public class CateListJson
{
    public List<CategoryDetail> data;
    public int status { get; set; }
    public string msg { get; set; }
}

public class CategoryDetail {
    public string name { get; set; }
    public int cid { get; set; }
}

/// <summary>
/// Envelope of a single category detail response, deserialized in GetCateResourceByJson; data is
/// merged into the local list only when msg is "ok".
/// </summary>
public class CateDetailJson {
    public int status;
    public CateResource data;
    public string msg;
}

/// <summary>
/// Envelope of the color theme response; loadColorsDataFromJson turns each entry into a ColorTheme
/// from its id, name and colors.
/// </summary>
public class ColorJson {
    public int status;
    public List<ColorThemeJson> data;
    public string msg;
}

public class ColorThemeJson {
    public string id;
    public string name;
    public List<string> colorsRaw;
    public List<string> colors;
    public int updatetime;
}

/// <summary>
/// Envelope of the all-categories response used on the loading screen; GetAllCateResource passes
/// each entry in data to MergeCateResource.
/// </summary>
public class AllCateResourceJson {
    public int status;
    public List<CateResource> data;
    public string msg;
}

public class NetWorkRequest : MonoBehaviour
{
    public static string downloadPath = "/download";
    public static string localPath = "/Resources/Category/imageData";

    // Use this for initialization
    void Start()
    {

        Debug.Log("net work request start");
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Loading-screen sequence. It first merges the server's category info, then gives the progress
    /// bar its total, then downloads one at a time each head image not yet downloaded and each
    /// thumbnail not yet downloaded. The progress counter is increased after each attempt, whether
    /// or not that download succeeded.
    /// </summary>
    public static IEnumerator DownloadInfoAndImgOnLoading() {
        Debug.Log("start start start download img is:");
        // Yielding the nested coroutine waits until the fetch and merge finish, so the list walked
        // below already reflects any merged server data.
        yield return loadAllCateResourceInfo();
        LoadingPageProgressBarController.instance.isFinishLoadInfo = true;
        LoadingPageProgressBarController.instance.totalCntToDownload = ApplicationModel.GetDownloadCountInLoading();

        float start = Time.realtimeSinceStartup;
        int count = 0;

        Debug.Log("now start enter loop CateResourceList");
        foreach (CateResource cate in ApplicationModel.CateResourceList) {
            Debug.Log("now start loop CateResourceList");
            // Head images get the full-size download, while entries in imgList below only get
            // their thumbnails in this loop.
            if (!cate.headImg.hasDownloaded) {
                float startHead = Time.realtimeSinceStartup;
                yield return downSingleImageAndSet(cate.headImg);
                LoadingPageProgressBarController.instance.IncreseDownloadCnt();
                float durationHead = Time.realtimeSinceStartup - startHead;
                Debug.Log("head img time is:" + durationHead);
                count += 1;
            }

            foreach (ResourceImg img in cate.imgList) {
                if (!img.thumbnailHasDownload) {
                    float startImg = Time.realtimeSinceStartup;
                    yield return downSingleImageAndSetThumbNail(img);
                    LoadingPageProgressBarController.instance.IncreseDownloadCnt();
                    float durationImg = Time.realtimeSinceStartup - startImg;
                    Debug.Log("img time is:" + durationImg);
                    count += 1;
                }
            }
        }
        float duration = Time.realtimeSinceStartup - start;

        Debug.Log("total time is:" + duration.ToString());
        Debug.Log("total download is:" + count.ToString());
    }

    /// <summary>
    /// Downloads one image's thumbnail from thumbnailUrl, re-encodes it as PNG, writes it to
    /// thumbnailPath and then marks the image. A null image ends the coroutine at once; a request
    /// error only logs and leaves the image unmarked.
    /// </summary>
    public static IEnumerator downSingleImageAndSetThumbNail(ResourceImg img) {
        if (img == null) {
            yield break;
        }

        WWW www = new WWW(img.thumbnailUrl);
        Debug.Log("download image is " + img.thumbnailUrl);
        yield return www;
        if (www.error != null) 
        {
            Debug.Log("www error!");
            yield return null;
        }
        else
        {
            Texture2D thumbTexture = www.texture;
            string thumbPath = img.thumbnailPath;
            //把下载的图像编码成PNG格式，并生成字节数组来存储 
            byte[] thumbData = thumbTexture.EncodeToPNG();
            // Only the PNG bytes are needed from here on, so the texture is destroyed right after
            // encoding.
            Destroy(thumbTexture);
            try
            {
                Debug.Log("request url success" + img.thumbnailUrl);
                PublicToolController.FileCreatorBytes(thumbData, thumbPath);
                // Reached only if the file write did not throw, so an IOException leaves the image
                // unmarked.
                img.SetDownload(true);
            }
            catch (IOException ioe)
            {
                Debug.Log("request url fail" + img.url);
                print(ioe.ToString());
            }
        }
        // Disposed on both the error path and the success path.
        www.Dispose();
    }

    /// <summary>
    /// Requests the all-categories URL; on a network error it yields one frame and ends, leaving
    /// CateResourceList as it was.
    /// </summary>
    static IEnumerator loadAllCateResourceInfo()
    {
       Debug.Log("now request url is:" + ApplicationModel.ALL_CATE_RESOURCE);
        WWW www = new WWW(ApplicationModel.ALL_CATE_RESOURCE);
        yield return www;
        if (www.error != null)
        {
            yield return null;
        }
        else
        {
            string json = www.text;
            Debug.Log("load url info is:"+ json);
            yield return GetAllCateResource(json);
        }
    }

    /// <summary>
    /// Parses the all-categories JSON and merges each category into the local one with the same
    /// cid, or adds it when none exists. Any msg other than "ok" merges nothing.
    /// </summary>
    static IEnumerator GetAllCateResource(string json) {
        AllCateResourceJson allCateResourceJson =
            JsonConvert.DeserializeObject<AllCateResourceJson>(json);

        if (allCateResourceJson.msg != "ok")
        {
            yield return null;
        }
        else
        {
            foreach (CateResource cateResource in allCateResourceJson.data) {
                if (cateResource.cid == 1009) {
                    Debug.Log("start merge cid 1009 cate info is:" + JsonConvert.SerializeObject(cateResource));
                }
                CateResource cateFromLocal = GetCateResourceById(cateResource.cid);
                MergeCateResource(cateResource, cateFromLocal);
            }
        }
    }

   /// <summary>
   /// Parses the category list and requests each category's detail in list order; each yield waits
   /// for that request and its merge before the next cid is requested.
   /// </summary>
   public static IEnumerator GetCategoryCidList(string data)
    {
        CateListJson cateList = JsonConvert.DeserializeObject<CateListJson>(data);

        if (cateList.msg !="ok") {
            yield return null;
        }
        else
        {
            Debug.Log("request cate data is "+ data);
            int totalCount = cateList.data.Count;
            for (int i = 0; i < totalCount; ++i)
            {
                Debug.Log("now request cateName" + cateList.data[i].name + " cid: " + cateList.data[i].cid);        
                yield return GetImageListByCategoryId(cateList.data[i].cid);
            }
        }
    }

    /// <summary>
    /// Fetches the color theme list; on a network error the existing ColorThemes stay untouched,
    /// because clearing happens only once a response is being parsed.
    /// </summary>
    public static IEnumerator loadColors() {
        WWW www = new WWW(ApplicationModel.COLOR_LIST);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield return null;
        }
        else
        {
            yield return loadColorsDataFromJson(www.text);
        }
    }

    public static IEnumerator loadColorsDataFromJson(string json) {
        ColorJson colorJson = JsonConvert.DeserializeObject<ColorJson>(json);
        // Cleared first so the themes are replaced rather than appended, and repeated loads do not
        // pile up duplicates.
        ApplicationModel.ColorThemes.Clear();
        foreach (ColorThemeJson theme in colorJson.data) {
            ColorTheme colorTheme = new ColorTheme(theme.id, theme.name, theme.colors);
            ApplicationModel.ColorThemes.Add(colorTheme);
        }
        yield return null;
    }

    /// <summary>
    /// Same flow as the thumbnail download, but for the full image: it fetches url, writes PNG
    /// bytes to path and marks the image with SetDownload.
    /// </summary>
    public static IEnumerator downSingleImageAndSet(ResourceImg img)
    {
        if (img == null) {
            yield break;
        }

        WWW www = new WWW(img.url);
        Debug.Log("download image is " + img.url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("www error!");
            yield return null;
        }
        else
        {
            Texture2D imageTexture = www.texture;
            string path = img.path;

            //把下载的图像编码成PNG格式，并生成字节数组来存储 
            byte[] data = imageTexture.EncodeToPNG();
            Destroy(imageTexture);
            try
            {
                PublicToolController.FileCreatorBytes(data, path);
                img.SetDownload();
            }
            catch (IOException ioe)
            {
                print(ioe.ToString());
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Downloads every category's head image without checking its state, then each image that
    /// reports no download yet, but only in categories whose ShouldShow returns false.
    /// </summary>
    public static IEnumerator downLoadImageByCategory()
    {
        foreach (CateResource cateResource in ApplicationModel.CateResourceList)
        {
            yield return downSingleImageAndSet(cateResource.headImg);

            foreach(ResourceImg resourceImg in cateResource.imgList) {
                if (!resourceImg.HasDownload() && !cateResource.ShouldShow())
                {
                    Debug.Log("start  downSingleImageAndSet");
                    yield return downSingleImageAndSet(resourceImg);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Requests one category's detail with its cid as a query parameter, so cid 7 gives
    /// CATE_DETAIL_URL + "?cid=7", and then merges the result.
    /// </summary>
    public static IEnumerator GetImageListByCategoryId(int cid)
    {
        string url = ApplicationModel.CATE_DETAIL_URL + "?cid=" + cid.ToString();
        Debug.Log("request cid url "+url);
        WWW www = new WWW(url);
        yield return www;
        // Both a null and an empty error string count as success here.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("request url fail "+url);
            yield return null;
        }
        else
        {
            Debug.Log("request url success "+ url);
            yield return GetCateResourceByJson(www.text);
        }
    }

    public static IEnumerator GetCateResourceByJson(string json) {
        CateDetailJson cateDetailJson = JsonConvert.DeserializeObject<CateDetailJson>(json);
        if (cateDetailJson.msg != "ok") {
            yield return null;
        }
        else
        {
            CateResource cateFromJson = cateDetailJson.data;
            CateResource cateFormLocal = GetCateResourceById(cateFromJson.cid);
            MergeCateResource(cateFromJson, cateFormLocal);
        }
    }

    /// <summary>
    /// Merges a category from the server into the local list. A null server entry changes nothing,
    /// and an unknown cid is added whole. For a known one, the name, the head image and each listed
    /// image are merged. Local images missing from the server entry are kept, since this path only
    /// adds or updates.
    /// </summary>
    public static void MergeCateResource(CateResource cateFromJson, CateResource cateFormLocal)
    {
        if (cateFromJson == null)
        {
            return;
        }
        if (cateFormLocal == null)
        {
            ApplicationModel.AddCateResource(cateFromJson);
            return;
        }
        if (cateFormLocal.name != cateFromJson.name)
        {
            cateFormLocal.name = cateFromJson.name;
        }
  
        MergeImageHeadDetail(cateFromJson.headImg, cateFormLocal.cid);

        foreach (ResourceImg img in cateFromJson.imgList) {
            // The lookup uses cateFromJson.cid, which equals the local category's cid because the
            // local category was found by it.
            ResourceImg localImgResource = getResourceImgUrlByIdAndCid(img.imageId, cateFromJson.cid);
            MergeImageDetail(localImgResource, img, cateFormLocal);
        }
    }

    /// <summary>
    /// Merges one server image into its local match, or appends it to cate.imgList when no local
    /// image has its id. A new path resets both the download and the edit flag, and a new thumbnail
    /// path resets only the thumbnail flag. For example, local path a.png and server path b.png
    /// copy the url and path and clear both flags; the url check at the end then finds them equal.
    /// </summary>
    public static void MergeImageDetail(ResourceImg localImg, ResourceImg newImage , CateResource cate) {
        if (newImage == null || cate == null) {
            return;
        }
        if (localImg == null)
        {
            cate.imgList.Add(newImage);
            return;
        }
        if (newImage.name != localImg.name)
        {
            localImg.name = newImage.name;
        }
        if (newImage.path != localImg.path)
        {
            localImg.path = newImage.path;
            localImg.url = newImage.url;
            localImg.SetImageDownload(false);
            localImg.SetImageEdit(false);
        }

        if (newImage.thumbnailPath != localImg.thumbnailPath) {
            localImg.thumbnailUrl = newImage.thumbnailUrl;
            localImg.thumbnailPath = newImage.thumbnailPath;
            localImg.SetThumbnailDownLoad(false);
        }

        // Covers a url that changed while the path stayed the same; no flag is reset in that case.
        if (newImage.url != localImg.url)
        {
            localImg.url = newImage.url;
        }
    }

    /// <summary>
    /// Merges the head image of the category with this cid. A missing current head or a different
    /// imageId replaces the head object outright, so the server object's flags come with it. The
    /// same id updates name, thumbnail and path in place and resets the matching download flags.
    /// Unlike MergeImageDetail, a path change here leaves the edit flag alone.
    /// </summary>
    public static void MergeImageHeadDetail(ResourceImg newHeadImg, int cid) {

        if (newHeadImg == null){
            return;
        }
        CateResource cateResource = GetCateResourceById(cid);
        if (cateResource == null) {
            return;
        }
        ResourceImg oldResourceImg = cateResource.headImg;
        if (oldResourceImg == null || newHeadImg.imageId != oldResourceImg.imageId)
        {
            if (cid == 1011) {
                Debug.Log("no merge cid 1009 new headImg is:" + JsonConvert.SerializeObject(newHeadImg) + "old head img is:" + JsonConvert.SerializeObject(oldResourceImg));
            }
            cateResource.headImg = newHeadImg;
            return;
        }

        if (newHeadImg.name != oldResourceImg.name)
        {
            oldResourceImg.name = newHeadImg.name;
        }
        if (oldResourceImg.thumbnailPath != newHeadImg.thumbnailPath) {
            oldResourceImg.thumbnailPath = newHeadImg.thumbnailPath;
            oldResourceImg.thumbnailUrl = newHeadImg.thumbnailUrl;
            oldResourceImg.SetThumbnailDownLoad(false);
        }
        if (newHeadImg.path != oldResourceImg.path)
        {
            oldResourceImg.url = newHeadImg.url;
            oldResourceImg.path = newHeadImg.path;
            oldResourceImg.SetImageDownload(false);
        }
        if (newHeadImg.url != oldResourceImg.url)
        {
            oldResourceImg.url = newHeadImg.url;
        }
    }

    /// <summary>
    /// Merges each image of newImgList into the category with this cid, matching by imageId through
    /// GetResourceImgViaImgId.
    /// </summary>
    void MergeImageList(List<ResourceImg> newImgList, int cid)
    {
        if (newImgList == null)
        {
            return;
        }
        CateResource cate = GetCateResourceById(cid);

        List<ResourceImg> oldImgList = cate.imgList;
        if (oldImgList == null)
        {
            oldImgList = newImgList;
        }
        //遍历cateFromJson每张图片，查询本地资源，是否已经有了
        foreach (ResourceImg resourceImg in newImgList)
        {
            ResourceImg localResourceImg = GetResourceImgViaImgId(cate, resourceImg.imageId);
            MergeImageDetail(localResourceImg, resourceImg, cate);
        }
    }

    /// <summary>
    /// Linear search of the category's images that returns the first one with this id. It returns
    /// null when the category is null, the id is empty or nothing matches.
    /// </summary>
    static ResourceImg GetResourceImgViaImgId(CateResource cate, string imgId)
    {
        if (cate == null || imgId == string.Empty)
        {
            return null;
        }
        foreach (ResourceImg resourceImg in cate.imgList)
        {
            if (resourceImg.imageId == imgId)
            {
                return resourceImg;
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search over CateResourceList that returns the first category with this cid, or null;
    /// with duplicate cids, later entries are never returned.
    /// </summary>
    public static CateResource GetCateResourceById(int cid)
    {
        foreach (CateResource cate in ApplicationModel.CateResourceList)
        {
            if (cate.cid == cid)
            {
                return cate;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the ResourceImg itself: the first image with a matching imageId in the category with
    /// this cid, or null when either the category or the image is missing.
    /// </summary>
    public static ResourceImg getResourceImgUrlByIdAndCid(string imageId, int cid)
    {
        CateResource cate = GetCateResourceById(cid);
        if (cate == null)
        {
            return null;
        }
        foreach (ResourceImg img in cate.imgList)
        {
            if (img.imageId == imageId)
            {
                return img;
            }
        }
        return null;
    }

    /// <summary>
    /// Fetches the category list, then each category's detail through GetCategoryCidList; a network
    /// error ends it without changing anything.
    /// </summary>
    static IEnumerator loadCategoryDefaultInfo()
    {
        WWW www = new WWW(ApplicationModel.CATE_LIST_URL);
        yield return www;
        if (www.error != null)
        {
            yield return null;
        }
        else
        {
            string json = www.text;      
            yield return GetCategoryCidList(json);
        }
    }

}
