/*
 * Holds an image tile's image id, category id and thumbnail-downloaded flag, which
 * ImageIsvisibleController reads and sets.
 */
using UnityEngine;

public class ImageDataController : MonoBehaviour
{
    public string imageId;

	//缩略图是否已经下载
	public bool isDownLoad = false;

    public int cid;
  
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}



}
