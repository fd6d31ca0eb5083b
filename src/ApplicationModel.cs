/*
 * Holds the app's shared state in static fields: the category list, color palettes, user info,
 * current category and image, and a version number. The static constructor restores these from
 * PlayerPrefs as JSON, or falls back to built-in defaults, and picks the first category and its
 * first image as current. RestorePerfab writes them all back. Loaders turn a ResourceImg into a
 * Texture2D from bundled resources under Category/imageData or from local files, and counters
 * report what is downloaded or still pending.
 */
using UnityEngine;
using System.Collections.Generic;


using Newtonsoft.Json;


public class ApplicationModel
{

	/// <summary>
	/// PlayerPrefs keys; static field initializers run before the static constructor body, so these
	/// are already set when it reads them.
	/// </summary>
	private static readonly string CATE_RESOURCE_LIST   = "categoryResourceList";
	private static readonly string USER_INFO			= "userInfo";
	private static readonly string COLOR_THEME 			= "colortheme";
	private static readonly string VERSION 				= "version";
    private static readonly string HOST                 = System.Environment.GetEnvironmentVariable("PAINTBOOK_HOST") ?? "https://gameapi.paintbook.example";
    public static readonly string CATE_LIST_URL			= HOST+ "/coloring/cateList";
    public static readonly string CATE_DETAIL_URL       = HOST + "/coloring/cateDetail";

    public static readonly string COLOR_LIST            = HOST + "/coloring/colorThemeList";

	public static readonly string ALL_CATE_RESOURCE		= HOST + "/coloring/allCateResource"; 

	public static readonly int MAX_PER_PAGE_IN_CATELIST = 4;

	//添加将要展示的 cate资源列表
	public static List<CateResource> CateResourceList;
	
	//userInfo对象
	public static UserInfo userInfo;

	//当前图片
	public static ResourceImg currentImg;

	//当前支持的tones
	public static List<ColorTheme> ColorThemes;

    //当前设计
    public static CateResource currentCategroy;

    //工作台打开来源
    public static string workShopFrom;

    public static bool isInGalleryTab = true;

    /// <summary>
    /// The static constructor clears this when a saved category list is found, so it stays true
    /// only on a run that starts from built-in defaults.
    /// </summary>
    public static bool isFirstLoad = true;

    /// <summary>
    /// Used when no saved version exists; RestorePerfab stores it under the version key.
    /// </summary>
    public static int version = 1;
	
	/// <summary>
	/// Runs once, before the first use of any ApplicationModel member. An exception here, such as
	/// indexing an empty saved list below, surfaces as a TypeInitializationException and leaves the
	/// type unusable for the rest of the run.
	/// </summary>
	static ApplicationModel()
	{
		//从PlayerPrefs中获取cateresource
	    if(PlayerPrefs.HasKey(CATE_RESOURCE_LIST))
		{
			//fetch cateResourcelist from json and convert it to a list
			Debug.Log("CATE_RESOURCE_LIST prefabs key exists");
			string js = PlayerPrefs.GetString(CATE_RESOURCE_LIST);
			// Json.NET rebuilds each image through the ResourceImg constructor marked
			// JsonConstructor.
			CateResourceList = JsonConvert.DeserializeObject<List<CateResource>>(js);
            isFirstLoad = false;
        }else
		{
			Debug.Log("Not esists key, need to downLoad once again!");
			SetCateResourceListFirstTime();
            Debug.Log("after SetCateResourceListFirstTime cate is " + JsonConvert.SerializeObject(CateResourceList));
        }


		//fetch colortheme
		if(PlayerPrefs.HasKey(COLOR_THEME))
		{
			Debug.Log("COLOR_THEME exits, load color theme from playerperfab");
			string theJson = PlayerPrefs.GetString(COLOR_THEME);
			ColorThemes = JsonConvert.DeserializeObject<List<ColorTheme>>(theJson);
		}else
		{
			SetColorThemesFirstTime();
		}

		//fetch userInfo
		if(PlayerPrefs.HasKey(USER_INFO))
		{
			userInfo = JsonConvert.DeserializeObject<UserInfo>(PlayerPrefs.GetString(USER_INFO));
		}

        //fetch version
        if(PlayerPrefs.HasKey(VERSION))
        {
            version = PlayerPrefs.GetInt(VERSION);
        }

        // The current category and image always start as the first category and its first image,
        // so both the category list and its first imgList must be non-empty.
        currentCategroy = CateResourceList[0];
        Debug.Log("current cate is " + currentCategroy.name);
        currentImg = CateResourceList[0].imgList[0];
    }

	static void SetColorThemesFirstTime()
	{
		List<ColorTheme> themes = new List<ColorTheme>();
		themes.Add(new ColorTheme("xxxxxbbbbbbb", "彩虹", new List<string>(){"#bd0fe0ff", "#4990e2ff", "#4fe3c1ff", "#b9e986ff" , "#61f847ff", "#fef102ff", "#ffa800ff", "#ff6f02ff", "#f62403ff"}));
		themes.Add(new ColorTheme("xxxxxbbbbbbb", "日落", new List<string>(){"#69d2e7ff", "#a1d7d9ff", "#a8dbdcff", "#bee2beff", "#e0e4cdff", "#fecf5bff", "#f48631ff", "#fa6900ff", "#dd5942ff"}));
		themes.Add(new ColorTheme("xxxxxbbbbbbb", "花篮", new List<string>(){"#fce8c5ff", "#fffedfff", "#fc989aff", "#ffdabdff", "#ffa800ff", "#9ed6cdff", "#4d4f4eff", "#a3997eff", "#5a475aff"}));

		themes.Add(new ColorTheme("xxxxxbbbbbbb", "糖果商店", new List<string> (){"#427d69ff", "#72c493ff", "#e9d888ff", "#5496c6ff", "#f3966bff", "#c05068ff", "#945fb9ff", "#e577a6ff", "#e2588cff"}));
		ColorThemes = themes;
	}

    /// <summary>
    /// The built-in category gets two separate ResourceImg objects with equal values, one as head
    /// image and one as list entry, so marking one edited or downloaded leaves the other unchanged.
    /// The short constructor marks both as downloaded, built in, and with the thumbnail at the same
    /// path.
    /// </summary>
    static void SetCateResourceListFirstTime()
	{
		CateResourceList = new List<CateResource> {
			new CateResource(1001	, "东方韵"		, new ResourceImg("94db1580568e8c45ee1498cfc0005c37", null, "94db1580568e8c45ee1498cfc0005c37", "灯笼", string.Empty, true, true)	, new List<ResourceImg>{new ResourceImg("94db1580568e8c45ee1498cfc0005c37", null, "94db1580568e8c45ee1498cfc0005c37", "灯笼", string.Empty, true, true)})
		};

        // Within this class, only this first-run path sets workShopFrom.
        workShopFrom = "CateList";
    }
	
	/// <summary>
	/// Appends without checking for an existing cid, so duplicate ids are kept.
	/// </summary>
	public static void AddCateResource(CateResource cate)
	{
		CateResourceList.Add(cate);
	}
	
	/// <summary>
	/// Replaces the first category whose cid matches and returns true, or returns false for a null
	/// cate or no match. Returning right after the write matters: setting a List element
	/// invalidates the running foreach enumerator, and the next MoveNext would throw.
	/// </summary>
	public static bool UpdateCateResource(int cid, CateResource cate)
	{
		int index = 0;
		if (cate == null) {
            return false;
		}

		foreach (CateResource cateTmp in CateResourceList)
		{
			if (cateTmp.cid == cid)
			{
				CateResourceList [index] = cate;
				return true;
			}

			index++;
		}

		return false;
	}



    //获取所有cate的名字
    public static string[] getCategoryNamesFromResources()
    {
        // The loop count equals CateResourceList.Count, and names come back in list order.
        int count = 0;
        foreach (CateResource catetmp in CateResourceList)
        {
            count++;
        }

        string[] names = new string[count];

        for (int i = 0; i < count; i++)
        {
            names[i] = CateResourceList[i].name;
        }

        return names;
    }

	/// <summary>
	/// Loads the bundled picture for img.path and writes it as PNG to a file named path plus ".txt"
	/// in persistentDataPath. It then builds the returned texture from
	/// PublicToolController.FileReaderBytes(img.path). If no resource exists at that path,
	/// Resources.Load returns null and the EncodeToPNG calls throw.
	/// </summary>
	public static Texture2D GetToBeEditedImg(ResourceImg img)
	{
		Texture2D t2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);

		string pathString = "Category/imageData/"+ img.path;
		Debug.Log ("resource img is:" + Resources.Load<Texture2D>(pathString));
		Debug.Log ("resource img is:" + Resources.Load<Texture2D>(pathString).EncodeToPNG ());
		System.IO.File.WriteAllBytes (Application.persistentDataPath + "/" + img.path+".txt", Resources.Load<Texture2D>(pathString).EncodeToPNG());

		// LoadImage resizes the 1x1 texture to the decoded image, and false keeps it readable so
		// it can be encoded again.
		t2d.LoadImage(PublicToolController.FileReaderBytes(img.path), false);
		t2d.Apply();
		return t2d;

	}

	/// <summary>
	/// Texture for currentImg, preferring its edited copy when there is one.
	/// </summary>
	public static Texture2D GetCurrentText2d()
	{
		return GetTex2dFromImg (currentImg);
	}

	public static Texture2D GetTex2dFromImg(ResourceImg img)
	{
		return GetTex2dFromImg (img, false);
	}

    //获取缩略图
    public static Texture2D GEtTex2dThumbnailFromImg(ResourceImg img)
    {
        if (img == null)
        {
            return null;
        }

        Texture2D t2d = new Texture2D(1, 1, TextureFormat.ARGB32, false);

        if (img.isPrefab)
        {
            string pathString = "Category/imageData/" + img.thumbnailPath;

            t2d = Resources.Load<Texture2D>(pathString);

        }
        else
        {
            t2d.LoadImage(PublicToolController.FileReaderBytes(img.thumbnailPath), false);
            t2d.Apply();
        }

        return t2d;
    }

    /// <summary>
    /// Picks one source in this order: the edited copy at path plus "_ed" when the image is edited
    /// and forceOrigin is false, then the bundled resource for built-in images, then the local file
    /// at path. For example, an edited built-in image loads the "_ed" file, but with forceOrigin
    /// true it loads the bundled original.
    /// </summary>
    public static Texture2D GetTex2dFromImg(ResourceImg img, bool forceOrigin)
	{
        if (img == null)
        {
            return null;
        }

        Texture2D t2d = new Texture2D(1, 1, TextureFormat.RGBA32, false);

		if (img.HasEdited () && !forceOrigin) {
			t2d.LoadImage (PublicToolController.FileReaderBytes (img.path + "_ed"), false);
			t2d.Apply ();
        }else if (img.isPrefab) {
            string pathString = "Category/imageData/" + img.path;
            Debug.Log("if img si prefab, then img path is:" + pathString);
            t2d = Resources.Load<Texture2D>(pathString);

        } else {
			t2d.LoadImage (PublicToolController.FileReaderBytes (img.path), false);
			t2d.Apply ();
		}

		return t2d;
	}


    /// <summary>
    /// Stores the category list, user info and palettes as JSON, with the version, under the keys
    /// the static constructor reads. PlayerPrefs.Save writes them to disk now instead of waiting
    /// for a normal quit.
    /// </summary>
    public static void RestorePerfab()
    {
    	Debug.Log("restore prefab");

		string listJson= JsonConvert.SerializeObject(CateResourceList);
		PlayerPrefs.SetString(CATE_RESOURCE_LIST, listJson);

		string userInfoJson = JsonConvert.SerializeObject(userInfo);
		PlayerPrefs.SetString(USER_INFO, userInfoJson);

		string theJson = JsonConvert.SerializeObject(ColorThemes);
		PlayerPrefs.SetString(COLOR_THEME, theJson);

        PlayerPrefs.SetInt(VERSION, version);

        PlayerPrefs.Save();

		Debug.Log("是否存在 key");
		Debug.Log(PlayerPrefs.HasKey(CATE_RESOURCE_LIST));
        showCurrentCateList();
    }

    /// <summary>
	/// 获取当前cate的名字
    /// </summary>
    /// <returns>The current cate name.</returns>
    public static string GetCurrentCateName()
	{
        Debug.Log("current name is" + currentCategroy.name);

        Debug.Log("current cate is" + JsonConvert.SerializeObject(currentCategroy));
        return currentCategroy.name;
    }


    /// <summary>
    /// Counts only images whose full picture is downloaded; images with just a thumbnail are not
    /// counted.
    /// </summary>
    public static int GetTotalDownloadImgCntOfCurrentCate()
    {
        int cnt = 0;

        foreach(ResourceImg imgtmp in currentCategroy.imgList)
        {
            if(imgtmp.hasDownloaded)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// A null cate means the current category. The returned list is new but holds the same
    /// ResourceImg objects, so changes to them show in the model.
    /// </summary>
    public static List<ResourceImg> GetHasDownImgList(CateResource cate)
    {
        List<ResourceImg> imgList = new List<ResourceImg>();
        CateResource source = cate ?? currentCategroy;
        foreach(ResourceImg imgtmp in source.imgList)
        {
            if(imgtmp.hasDownloaded)
            {
                imgList.Add(imgtmp);
            }
        }
        
        return imgList;
    }

	/// <summary>
	/// Counts pending downloads across all categories: one per head image whose full picture is
	/// missing, plus one per list image whose thumbnail is missing. For example, a category with a
	/// missing head image and three images, one of them lacking a thumbnail, adds 2. A null headImg
	/// is skipped, but a null imgList throws.
	/// </summary>
	public static int GetDownloadCountInLoading()
	{
		//最外层应该得到cate_resourcelist_的数量
		int downloadCount = 0;

		Debug.Log ("debug, current cateREsource list is:" + JsonConvert.SerializeObject (CateResourceList));
		Debug.Log ("CateResourceList");

		foreach (CateResource cateTmp in CateResourceList)
		{
			//获取headimg是否已经下载
			ResourceImg img = cateTmp.headImg;


			if(img != null && !img.hasDownloaded)
			{
				downloadCount ++;
			}

			foreach(ResourceImg imgTmp in cateTmp.imgList)
			{
				
				if(!imgTmp.thumbnailHasDownload)
				{
					downloadCount ++;
				}
			}
		}
		
		return downloadCount;
	}


    //打印当前系统资源信息
    public static void showCurrentCateList()
    {
        string listJson = JsonConvert.SerializeObject(CateResourceList);
        Debug.Log("current cateResourceList is:" + listJson);
        if (PlayerPrefs.HasKey(CATE_RESOURCE_LIST))
        {
            Debug.Log("CATE_RESOURCE_LIST prefabs key exists");
            string js = PlayerPrefs.GetString(CATE_RESOURCE_LIST);
            Debug.Log("current cateResourceInfo is:" + js);
        }
    }

}
