/*
 * The start of Program. It does the engine's part: it builds the scenes "Loading" and "CateList"
 * as the scene files would hold them, loads "Loading", and runs frames on the commands read from
 * standard input, one a line:
 *   wait S                 run frames for S seconds
 *   click PATH             press the Button at PATH (names or child indexes from a scene root, by /)
 *   tap X Y                a one-finger tap at a screen point (origin bottom left, 1080 x 1920)
 *   drag X1 Y1 X2 Y2       a one-finger drag
 *   pinch X Y D1 D2        two fingers around X,Y going from distance D1 to D2
 *   mouse X Y              a mouse click
 *   mousedrag X1 Y1 X2 Y2  a mouse drag
 *   wheel X Y D            the mouse wheel turned by D at X,Y
 *   show                   each active object with its text and pictures, and the labels shown
 * At the end of input the preferences are saved.
 */
using System;
using System.Globalization;
using System.Linq;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Example
{
    static void Main()
    {
        Host.RegisterScene("Loading", BuildLoading);
        Host.RegisterScene("CateList", BuildCateList);
        SceneManager.LoadScene("Loading");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            try { Run(a); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad command: " + line); }
        }
        PlayerPrefs.Save();
    }

    static void Run(string[] a)
    {
        float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        Vector2 P(int i) => new Vector2(F(i), F(i + 1));
        switch (a[0])
        {
            case "wait": Host.Run(F(1)); break;
            case "click": Click(a[1]); break;
            case "tap": Drag(P(1), P(1)); break;
            case "drag": Drag(P(1), P(3)); break;
            case "pinch": Pinch(P(1), F(3), F(4)); break;
            case "mouse": MouseDrag(P(1), P(1)); break;
            case "mousedrag": MouseDrag(P(1), P(3)); break;
            case "wheel": Host.Frame(mouse: P(1), wheel: F(3)); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + a[0]); break;
        }
    }

    // The engine's touch input: a Began frame, Moved frames, an Ended frame.
    static Touch Finger(Vector2 at, Vector2 from, TouchPhase phase) => new Touch { position = at, deltaPosition = at - from, phase = phase };

    // One frame of touches; the mouse follows the first finger.
    static void Fingers(params Touch[] touches) => Host.Frame(touches, touches[0].position);

    static void Drag(Vector2 from, Vector2 to)
    {
        Fingers(Finger(from, from, TouchPhase.Began));
        int steps = from.x == to.x && from.y == to.y ? 0 : 5;
        Vector2 at = from;
        for (int i = 1; i <= steps; i++)
        {
            Vector2 next = Vector2.Lerp(from, to, i / (float)steps);
            Fingers(Finger(next, at, TouchPhase.Moved));
            at = next;
        }
        Fingers(Finger(to, to, TouchPhase.Ended));
    }

    static void Pinch(Vector2 centre, float d1, float d2)
    {
        int steps = Math.Max(1, (int)Math.Abs(d2 - d1) / 10);
        Touch[] Pair(float d, float before, TouchPhase phase) => new[]
        {
            Finger(centre - new Vector2(d / 2, 0), centre - new Vector2(before / 2, 0), phase),
            Finger(centre + new Vector2(d / 2, 0), centre + new Vector2(before / 2, 0), phase),
        };
        Fingers(Pair(d1, d1, TouchPhase.Began));
        for (int i = 1; i <= steps; i++)
            Fingers(Pair(d1 + (d2 - d1) * i / steps, d1 + (d2 - d1) * (i - 1) / steps, TouchPhase.Moved));
        Fingers(Pair(d2, d2, TouchPhase.Ended));
    }

    static void MouseDrag(Vector2 from, Vector2 to)
    {
        Host.Frame(mouse: from, mouseDown: true);
        if (from.x != to.x || from.y != to.y)
            for (int i = 1; i <= 5; i++) Host.Frame(mouse: Vector2.Lerp(from, to, i / 5f));
        Host.Frame(mouse: to, mouseUp: true);
    }

    static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject go = int.TryParse(names[0], out int r) ? Host.Roots.ElementAtOrDefault(r) : Host.Roots.FirstOrDefault(g => g.name == names[0]);
        foreach (string n in names.Skip(1))
        {
            if (go == null) return null;
            Transform t = go.transform;
            go = int.TryParse(n, out int i) ? (i < t.childCount ? t.GetChild(i) : null)?.gameObject : t.Find(n)?.gameObject;
        }
        return go;
    }

    static void Click(string path)
    {
        GameObject go = Find(path);
        Button button = go?.GetComponent<Button>();
        if (button == null) Console.WriteLine("no button at " + path);
        else if (!go.activeInHierarchy) Console.WriteLine(path + " is not active");
        else
        {
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            Host.Frame();
        }
    }

    static void Show()
    {
        void Walk(GameObject go, string path)
        {
            if (!go.activeInHierarchy) return;
            Transform t = go.transform;
            string line = path;
            if (t.localPosition.x != 0 || t.localPosition.y != 0) line += " @" + (Vector2)t.localPosition;
            if (t.localScale.x != 1) line += " scale " + t.localScale.x.ToString("0.##", CultureInfo.InvariantCulture);
            if (t.localEulerAngles.z != 0) line += " turned " + t.localEulerAngles.z.ToString("0", CultureInfo.InvariantCulture);
            if (go.GetComponent<Text>() is Text text) line += " Text \"" + text.text + "\"";
            if (go.GetComponent<Image>() is Image image)
                line += " Image(" + Describe(image.sprite?.texture) + (image.color == Color.white ? "" : " " + image.color) + ")";
            if (go.GetComponent<RawImage>() is RawImage raw) line += " RawImage(" + Describe(raw.texture as Texture2D) + ")";
            if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sprite) line += " Sprite(" + Describe(sprite.sprite?.texture) + " " + sprite.sprite?.texture.filterMode + ")";
            Console.WriteLine(line);
            // A name that several children share is shown as the child's index.
            for (int i = 0; i < t.childCount; i++)
            {
                string name = t.GetChild(i).name;
                Walk(t.GetChild(i).gameObject, path + "/" + (t.Cast<Transform>().Count(c => c.name == name) == 1 ? name : i.ToString()));
            }
        }
        foreach (GameObject root in Host.Roots.ToList()) Walk(root, root.name);
        foreach (string label in GUI.Labels) Console.WriteLine("GUI.Label: " + label.TrimEnd());
    }

    // A picture as its name, size and a checksum of its pixels.
    static string Describe(Texture2D t)
    {
        if (t == null) return "none";
        uint hash = 2166136261;
        foreach (Color32 c in t.GetPixels32()) hash = (((((hash ^ c.r) * 16777619 ^ c.g) * 16777619 ^ c.b) * 16777619) ^ c.a) * 16777619;
        return (t.name + " " + t.width + "x" + t.height).Trim() + " #" + hash.ToString("x8");
    }

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static void Place(GameObject go, float x, float y, float width, float height)
    {
        RectTransform r = (RectTransform)go.transform;
        r.anchoredPosition = new Vector2(x, y);
        r.sizeDelta = new Vector2(width, height);
        r.pivot = Vector2.zero;
    }

    static GameObject Button(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Make(name, parent, typeof(Image), typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(() => WidgetSoundController.instance.playBtnClick());
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    static void BuildLoading()
    {
        GameObject progress = Make("LoadingProgressBar", null, typeof(LoadingPageProgressBarController));
        Make("Mask", Make("Back", Make("Bar", progress.transform).transform, typeof(Image)).transform, typeof(Image));
        Make("Text", progress.transform, typeof(Text));
        Make("Umeng", null, typeof(UmengShareController));
        Make("FrameRate", null, typeof(SetTargetFrameRate));
        GameObject background = Make("Background", null, typeof(SpriteRenderer), typeof(ResizeSprite));
        background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/loading-background");
        background.transform.localScale = new Vector3(2, 2, 1);
    }

    // A list canvas: ScrollView/Viewport/Content holds the list controller and its prefabs.
    static void List(GameObject canvas, Type controller, GameObject scrollItem)
    {
        GameObject content = Make("Content", Make("Viewport", Make("ScrollView", canvas.transform).transform).transform, controller);
        Host.Set(content.GetComponent<MonoBehaviour>(), "scrollItem", scrollItem);
        Host.Set(content.GetComponent<MonoBehaviour>(), "bottomItem", Host.Prefab(Make("BottomNote", null, typeof(Image))));
    }

    static void BuildCateList()
    {
        GameObject root = Make("CateList", null);
        ShareSDK sdk = Make("ShareSDK", null, typeof(ShareSDK)).GetComponent<ShareSDK>();
        GameObject sound = Make("Sound", null, typeof(AudioSource), typeof(WidgetSoundController));
        Host.Set(sound.GetComponent<WidgetSoundController>(), "btnClick", new AudioClip { name = "btn_click" });
        Host.Set(sound.GetComponent<WidgetSoundController>(), "btnForbid", new AudioClip { name = "btn_forbid" });
        Make("CanvasScreenAutoFix", null, typeof(CanvasScreenAutoFix));

        GameObject tile = Button("CateTile", null, null);
        tile.AddComponent<CateDataController>();
        tile.AddComponent<IsVisibleController>();
        Make("Image", tile.transform, typeof(Image));
        Make("Text", Make("BottomPanel", tile.transform).transform, typeof(Text));
        List(Make("CateListCanvas", root.transform), typeof(MainCateListController), Host.Prefab(tile));

        GameObject imageList = Make("ImglistCanvas", root.transform);
        GameObject row = Make("ImageRow", null);
        foreach (string side in new[] { "BtnLeft", "BtnRight" })
        {
            GameObject button = Button(side, row.transform, null);
            button.AddComponent<ImageDataController>();
            button.AddComponent<ImageIsvisibleController>();
            GameObject spin = Make("SpinBackground", button.transform, typeof(Image));
            Make("spain", spin.transform, typeof(Image), typeof(SpinAnimationController)).SetActive(false);
            spin.SetActive(false);
        }
        List(imageList, typeof(ImageListScrollViewContentController), Host.Prefab(row));
        Make("Text", Make("Title", Make("TopBanner", imageList.transform, typeof(Image)).transform).transform, typeof(Text), typeof(ImageListTopBannerTextController));

        GameObject shop = Make("WorkShopCanvas", root.transform, typeof(WorkShopManagerController));
        GameObject mask = Make("Mask", shop.transform, typeof(Image));
        Place(mask, 0, 148, 1080, 1252);
        GameObject panel = Make("Panel", mask.transform);
        Place(panel, 0, 0, 1080, 1252);
        GameObject place = Make("NewWorkPlace", panel.transform, typeof(RawImage), typeof(NewWorkerController));
        Place(place, 0, 0, 1080, 1170);
        Place(Make("Image", panel.transform, typeof(Image)), 0, 0, 1080, 1170);
        NewWorkerController worker = place.GetComponent<NewWorkerController>();
        GameObject banner = Make("TopBanner", shop.transform, typeof(Image), typeof(TopBannerColorController));
        Button("Back", banner.transform, worker.GotoCateList).AddComponent<TopBannerBtnColorController>();
        Button("Share", banner.transform, worker.Gotoshare).AddComponent<TopBannerBtnColorController>();
        Button("Undo", banner.transform, worker.Undo).AddComponent<TopBannerBtnColorController>();
        Button("Redo", banner.transform, worker.Redo).AddComponent<TopBannerBtnColorController>();
        GameObject colors = Make("Colors", shop.transform);
        foreach (string html in ApplicationModel.ColorThemes[0].Colors)
        {
            ColorUtility.TryParseHtmlString(html, out Color color);
            Button("Color" + colors.transform.childCount, colors.transform, () => shop.GetComponent<WorkShopManagerController>().ChangePencilColorTo(color)).GetComponent<Image>().color = color;
        }

        GameObject share = Make("ShareCanvas", root.transform);
        GameObject bar = Make("Bar", share.transform, typeof(ShareButtonController));
        GameObject picture = Make("Picture", Make("Panel", Make("Frame", share.transform).transform).transform, typeof(RawImage), typeof(NewShareController));
        Button("WorkShop", bar.transform, bar.GetComponent<ShareButtonController>().GotoWorkShop);
        Button("MyWork", bar.transform, bar.GetComponent<ShareButtonController>().GotoMyWork);
        Button("Save", bar.transform, picture.GetComponent<NewShareController>().SaveImageToDiskAlum);
        Button("Share", bar.transform, null).AddComponent<ShareViewController>().ssdk = sdk;

        GameObject mywork = Make("MyworkCanvas", root.transform);
        GameObject workRow = Make("MyworkRow", null);
        Button("BtnLeft", workRow.transform, null);
        Button("BtnRight", workRow.transform, null);
        List(mywork, typeof(MyworkListScrollViewContentController), Host.Prefab(workRow));

        foreach (GameObject canvas in new[] { imageList, shop, share, mywork }) canvas.SetActive(false);
    }
}
