/*
 * Does for a category tile what ImageIsvisibleController does for an image tile. On the first
 * render it looks up the category by the sibling CateDataController's cid and downloads that
 * category's headImg from its full-picture url, not from its thumbnail url. The picture goes to
 * the child named Image, and the PNG is saved at the head image's path.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using UnityEngine.UI;

public class IsVisibleController : MonoBehaviour {

	//当前图片是否已经下载
	private bool isDownLoad = false;

	//是否已经开始下载
	private bool isSatrtDownload = false;


	// Use this for initialization
	void Start () {
		Debug.Log("current panel start!");
	}
	
	// Update is called once per frame
	void Update () {

    }

	IEnumerator downloadImageAndSet(ResourceImg img)
	{
		WWW www = new WWW(img.url);

		yield return www;

		if (www.error != null) {
			yield return null;
		} else {

			Texture2D loadImage = www.texture;

			string tmppath = img.path;

			byte[] datas = loadImage.EncodeToPNG();

			// The sprite is set before saving, so it is shown even when writing the file fails.
			this.transform.Find ("Image").transform.GetComponent<Image>().sprite = Sprite.Create(loadImage, new Rect(0, 0, loadImage.width, loadImage.height), new Vector2(0.5f, 0.5f));

			isDownLoad = true;
			try
			{
				PublicToolController.FileCreatorBytes(datas, tmppath) ;
				// With no argument this marks the full picture as downloaded, which is what
				// CateResource.ShouldShow requires of a head image.
				img.SetDownload();
			}
			catch (IOException e) {
				print (e);
			}

			this.transform.GetComponent<CateDataController>().isDownLoad = true;
		}
		www.Dispose();
	}

	CateResource getCateResourceViaCid(int cid)
	{
		foreach (CateResource catetmp in ApplicationModel.CateResourceList) {
			if (catetmp.cid == cid) {
				return catetmp;
			}
		}

		return null;
	}

	void OnWillRenderObject()
	{
		isDownLoad = transform.GetComponent<CateDataController> ().isDownLoad;
		if(!isDownLoad && !isSatrtDownload)
		{
			isSatrtDownload = true;
			// The cid must match a category; otherwise reading headImg from the null lookup result
			// throws.
			StartCoroutine(downloadImageAndSet(getCateResourceViaCid(transform.GetComponent<CateDataController>().cid).headImg));
		}
	}

}
