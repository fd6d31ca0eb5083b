/*
 * Tags a category tile with its category id and whether its thumbnail is already downloaded, and
 * offers one shared instance.
 */
using UnityEngine;

public class CateDataController : MonoBehaviour
{
    public int cid;

    //一个cate的缩略图是否已经下载

    public bool isDownLoad = false;

    public static CateDataController myInstance;
    /// <summary>
    /// Returns the instance kept by Awake, or else the one found by a scene search; null when no
    /// active one exists.
    /// </summary>
    public static CateDataController Instance()
    {
        if (myInstance == null)
        {
            myInstance = FindObjectOfType(typeof(CateDataController)) as CateDataController;
        }

        return myInstance;
        
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Awake ()
	{
		if(myInstance == null)
		{
			myInstance = this;
		}
	}
}
