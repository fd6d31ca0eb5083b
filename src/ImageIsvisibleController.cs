/*
 * Fetches an image tile's thumbnail the first time a camera is about to render the tile.
 * OnWillRenderObject reads the download flag on the sibling ImageDataController. It finds the
 * matching ResourceImg in ApplicationModel.CateResourceList by cid and imageId, then starts a
 * coroutine that downloads the thumbnail, saves it as PNG, marks the model and shows the picture
 * on the tile's Image. The isSatrtDownload flag keeps one tile from starting a second request.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using UnityEngine.UI;


/// <summary>
/// Image isvisible controller.
/// 异步加载图片挂件
/// </summary>
public class ImageIsvisibleController : MonoBehaviour
{
    //是否已经下载
    public bool isDownLoad = false;

    //是否已经开始下载
    public bool isSatrtDownload = false;


    // Use this for initialization
    void Start()
    {
    }

    
    // Update is called once per frame
    void Update()
    {
              
    }

    /// <summary>
    /// This can run once per rendering camera on every frame the object is visible, so
    /// isSatrtDownload is set before the coroutine starts; that way only the first call begins a
    /// download.
    /// </summary>
    void OnWillRenderObject()
    {
        isDownLoad = transform.GetComponent<ImageDataController>().isDownLoad;
        if (!isDownLoad && !isSatrtDownload)
        {
            isSatrtDownload = true;
            // The cid must match a category in CateResourceList, because getResourceImg reads
            // imgList from the category it finds without checking for null.
            StartCoroutine(downloadImageAndSet(getResourceImg(transform.GetComponent<ImageDataController>().cid,transform.GetComponent<ImageDataController>().imageId)));

        }
    }

    IEnumerator downloadImageAndSet(ResourceImg img)
    {
        WWW www = new WWW(img.thumbnailUrl);

        yield return www;

        // On a failed request nothing is saved or shown, and since isSatrtDownload stays true this
        // tile does not try again.
        if (www.error != null)
        {
            yield return null;
        }
        else
        {
            

            Texture2D loadImage = www.texture;

            string tmppath = img.thumbnailPath;

            byte[] datas = loadImage.EncodeToPNG();

            // If writing fails, the IOException is only printed: the model's thumbnail flag stays
            // unset, but the sprite is still shown and the tile is still marked downloaded.
            try
            {
                PublicToolController.FileCreatorBytes(datas, tmppath);
                img.SetThumbnailDownLoad(true);
            }
            catch (IOException e)
            {
                print(e);
            }

            // The sprite covers the whole texture, with its pivot at the centre.
            transform.GetComponent<Image>().sprite = Sprite.Create(loadImage, new Rect(0, 0, loadImage.width, loadImage.height), new Vector2(0.5f, 0.5f));

            isDownLoad = true;
            transform.GetComponent<ImageDataController>().isDownLoad = true;
        }
        www.Dispose();
    }

    /// <summary>
    /// 根据cid获取对应的cate
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    CateResource getCateResourceViaCid(int cid)
    {
        // Linear search that returns the first category with this cid, or null when none matches.
        foreach (CateResource catetmp in ApplicationModel.CateResourceList)
        {
            if (catetmp.cid == cid)
            {
                return catetmp;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Gets the image.
    /// 获取当前cate下的图片
    /// </summary>
    /// <returns>The image.</returns>
    ResourceImg getResourceImg(int cid,string imageId)
    {
        CateResource theCategroy = getCateResourceViaCid(cid);

        // Returns the first image whose imageId is equal, or null when none matches.
        foreach(ResourceImg imgtmp in theCategroy.imgList)
        {
            if(imgtmp.imageId == imageId)
            {
                return imgtmp;
            }
        }

        return null;
    }
}
