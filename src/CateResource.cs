/*
 * A category of images with a head image; ShouldShow tells whether enough of it is stored locally
 * to display.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class CateResource
{
    //资源id
    public int cid;

    public string name;

    public ResourceImg headImg;

    public List<ResourceImg> imgList;

    public string url;

    //是否已经锁定，
    public bool locked;
   
    public bool isFade;

	private static readonly int ATLEAST_DOWNLOAD_TO_SHOW = 1;


    public CateResource(int cid,string name,ResourceImg headImg,List<ResourceImg> imgList)
    {
        this.cid = cid;
        this.name = name;
        this.headImg = headImg;
        this.imgList = imgList;
    }
    
    /// <summary>
    /// True once the head image is fully downloaded and min(imgList.Count, 1) images have a
    /// thumbnail or full picture. For example, three images where only the second has a thumbnail
    /// return true at the second step. An empty imgList never enters the loop and returns false.
    /// </summary>
    public bool ShouldShow()
    {
        if (!headImg.hasDownloaded)
        {
	    	return false;
    	}

    	int downloadCount = 0;
    	int allContain = imgList.Count >= ATLEAST_DOWNLOAD_TO_SHOW ? ATLEAST_DOWNLOAD_TO_SHOW : imgList.Count;
    	foreach (ResourceImg img in imgList)
    	{
	    	if (img.thumbnailHasDownload || img.hasDownloaded)
	    	{
		    	downloadCount++;
    		}

    		if (downloadCount >= allContain)
    		{
                  return true;
    		}
    	}
	
    	return false;
    }
}
