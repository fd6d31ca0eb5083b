/*
 * Describes one line-art image: where its full picture and thumbnail come from, where they are
 * stored locally, and whether they are downloaded, edited or built in. It is saved with the
 * category list into preferences. ApplicationModel's loaders choose between a bundled resource and
 * a local file based on isPrefab and hasEdited.
 */
using UnityEngine;

using Newtonsoft.Json;

/// <summary>
/// 图片资源
/// </summary>
public class ResourceImg
{
    //资源路径
    public string path;

    public string type;

    public string imageId;

    public string name;

    public string url;

    //是否已经下载过，
    public bool hasDownloaded;

    /// <summary>
    /// When set, ApplicationModel.GetTex2dFromImg loads the file at path plus "_ed" instead of the
    /// original, unless the caller forces the original.
    /// </summary>
    public bool hasEdited;

    //是否是内置的图片
    public bool isPrefab;

    public string thumbnailUrl;

    public string thumbnailPath;

    public bool thumbnailHasDownload; 


    public bool locked;
    public bool isFade;

    /// <summary>
    /// Short form for images whose thumbnail is the picture itself: thumbnailUrl and thumbnailPath
    /// reuse url and path, and the thumbnail counts as downloaded.
    /// </summary>
    public ResourceImg(string path, string type, string imageId, string name, string url, bool hasDownloaded, bool isPrefab) : this(path, type, imageId, name, url, hasDownloaded, isPrefab, url, path, true)
    {
        
    }

    /// <summary>
    /// Json.NET builds instances through this constructor, matching parameters to JSON properties
    /// by name; hasEdited, locked and isFade are not parameters, so they are filled from the JSON
    /// afterwards as public fields.
    /// </summary>
    [JsonConstructor]
    public ResourceImg(string path, string type, string imageId, string name, string url, bool hasDownloaded, bool isPrefab, string thumbnailUrl, string thumbnailPath, bool thumbnailHasDownload)
    {
        this.thumbnailUrl = thumbnailUrl;
        this.path = path;
        this.type = type;
        this.imageId = imageId;
        this.name = name;
        this.url = url;
        this.hasDownloaded = hasDownloaded;
        this.isPrefab = isPrefab;
        this.thumbnailPath = thumbnailPath;
        this.thumbnailHasDownload = thumbnailHasDownload;
    }

    public bool HasEdited()
    {
        return hasEdited;
    }

    public bool SetEdited()
    {
        hasEdited = true;
        return true;
    }

    public void SetImageEdit(bool isEdit)
    {
        hasEdited = isEdit;
    }

    public bool HasDownload()
    {
        return hasDownloaded;
    }

    /// <summary>
    /// Marks the full picture, not the thumbnail, as downloaded; always returns true.
    /// </summary>
    public bool SetDownload()
    {
        return SetDownload(false);
    }


    public void SetImageDownload(bool isDownload)
    {
        hasDownloaded = isDownload;
    }

    public void SetThumbnailDownLoad(bool isDownload)
    {
        thumbnailHasDownload = isDownload;
    }

    //如果是缩略图，设置thumbnailHasDownload为true
    //否则设置hasDownloaded为true

    public bool SetDownload(bool isThumbnail)
    {
        if(isThumbnail)
        {
            thumbnailHasDownload = true;
        }else
        {
            hasDownloaded = true;
        }

        return true;
    }

   
   
    
}
