/*
 * End-to-end tests that drive the example's scenes through typed commands against a catalogue
 * server, then check the text of the scene dumps that Harness.Play returns. Play pairs each test's
 * own data folder with its server's address, and Work adds the steps that open the first picture
 * and drops their dumps. Checksum, Edited and BigCatalogue read results or build inputs: the
 * picture text after a '#', saved pixels, and a catalogue too large to load in time. Tests that
 * need the large catalogue start a second server, and one test runs a second session on the same
 * folder with no server.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Each job as a user runs it: the example's scenes on typed commands, against the server stand-in.
public class JobTests : IDisposable
{
    /// <summary>
    /// Scene paths used as prefixes: a child index, child name or suffix is appended to each.
    /// </summary>
    const string Cates = "CateList/CateListCanvas/ScrollView/Viewport/Content/";
    const string Images = "CateList/ImglistCanvas/ScrollView/Viewport/Content/";
    const string Works = "CateList/MyworkCanvas/ScrollView/Viewport/Content/";
    const string Shop = "CateList/WorkShopCanvas/";
    const string Panel = Shop + "Mask/Panel";
    const string Place = Panel + "/NewWorkPlace";
    const string Bar = "CateList/ShareCanvas/Bar/";

    // The loading screen, then 动物's first picture (a thumbnail, so it is downloaded) in the workshop.
    static readonly string[] OpenFirstPicture = { "until CateListCanvas", "click " + Cates + "1", "click " + Images + "0/BtnLeft", "until NewWorkPlace" };

    // The first picture's left and right regions and its divider, as screen points and pixels.
    const string TapLeft = "tap 270 815", TapLine = "tap 530 815";
    /// <summary>
    /// The first theme colour: 189, 15 and 224 over 255 give the 0.741, 0.059 and 0.878 of the
    /// banner's first tint.
    /// </summary>
    static readonly Color32 Violet = new Color32(189, 15, 224, 255);

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own data folder and server,
    /// and Dispose stops that server.
    /// </summary>
    readonly string data = Harness.NewFolder();
    readonly CatalogueServer server = Harness.Serve();

    public void Dispose() => server.Stop();

    (string Output, string[] Shows) Play(params object[] commands) => Harness.Play(data, server.Address, commands);

    // The shows after the picture has opened.
    (string Output, string[] Shows) Work(params string[] commands)
    {
        (string output, string[] shows) = Play(OpenFirstPicture.Concat(commands).ToArray());
        // Each of the two until steps in OpenFirstPicture adds a dump, so skipping two leaves only
        // the dumps of the given commands.
        return (output, shows.Skip(2).ToArray());
    }

    /// <summary>
    /// Keeps nine characters from the first '#', the hash that the dump writes after a picture's
    /// size. A line without '#' makes Substring throw rather than compare.
    /// </summary>
    static string Checksum(string shows, string path)
    {
        string line = Harness.Shown(shows, path);
        return line.Substring(line.IndexOf('#'), 9);
    }

    /// <summary>
    /// Loads the saved coloured copy, path plus "_ed.txt" in the data folder, and returns one pixel
    /// of it.
    /// </summary>
    Color32 Edited(string path, int x, int y) => Harness.Picture(Path.Combine(data, path + "_ed.txt")).GetPixel(x, y);

    // The sample catalogue with 200 pictures in 动物, more than the loading screen fetches in its time.
    static string BigCatalogue()
    {
        // Builds the catalogue in a fresh folder so the shared sample stays as it is; the picture
        // files are copied unchanged.
        string folder = Harness.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "img"));
        foreach (string file in Directory.GetFiles(Path.Combine(Harness.Catalogue, "img")))
            File.Copy(file, Path.Combine(folder, "img", Path.GetFileName(file)));
        JObject catalogue = JObject.Parse(File.ReadAllText(Path.Combine(Harness.Catalogue, "catalogue.json")));
        // The catalogue's first category, whose 200 clones all share the first entry's picture
        // files.
        JArray images = (JArray)catalogue["categories"][0]["imgList"];
        JToken first = images[0];
        images.Clear();
        for (int i = 0; i < 200; i++)
        {
            JToken copy = first.DeepClone();
            copy["imageId"] = copy["path"] = "c2001_x" + i;
            copy["thumbnailPath"] = "c2001_x" + i + "_s";
            images.Add(copy);
        }
        File.WriteAllText(Path.Combine(folder, "catalogue.json"), catalogue.ToString());
        return folder;
    }

    [Fact]
    public void LoadingFetchesTheCatalogueAndOpensTheCategoryList()
    {
        (string output, string[] shows) = Play("wait 0", "show", "until Mask @(528", "until CateListCanvas");
        // shows[0] comes from "wait 0" and shows the first-run loading text, before anything is
        // fetched.
        Assert.Equal("LoadingProgressBar/Text Text \"第一次加载资源，请耐心等待^o^\"", Harness.Shown(shows[0], "LoadingProgressBar/Text"));
        Assert.Matches(@"^Background Sprite\(loading-background .* Bilinear\)$", Harness.Shown(shows[0], "Background"));
        Assert.Contains("Text \"加载素材完成^o^\"", shows[1]);
        Assert.Contains("Umeng.Analytics.StartWithAppKeyAndChannelId", output);
        // The built-in prefab picture must be restored exactly once in a run.
        Assert.Single(Regex.Matches(output, "restore prefab"));
        string[] names = { "东方韵", "动物", "花朵", "房子" };
        for (int i = 0; i < names.Length; i++)
        {
            Assert.Equal(Cates + i + "/BottomPanel/Text Text \"" + names[i] + "\"", Harness.Shown(shows[^1], Cates + i + "/BottomPanel/Text"));
            Assert.Contains("100x110", Harness.Shown(shows[^1], Cates + i + "/Image"));
        }
        // categoryResourceList is stored as a JSON string inside PlayerPrefs.json, so it is parsed
        // twice.
        JArray saved = JArray.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["categoryResourceList"]);
        Assert.Equal(4, saved.Count);
        // Category 1's head picture and the thumbnail of its third picture must have been saved as
        // fetched.
        Assert.True((bool)saved[1]["headImg"]["hasDownloaded"] && (bool)saved[1]["imgList"][2]["thumbnailHasDownload"]);
        Assert.True(File.Exists(Path.Combine(data, "c2003_p2_s.txt")));
    }

    [Fact]
    public void ACategoryTileFetchesAMissingHeadPictureAndOpensItsImages()
    {
        using CatalogueServer big = Harness.Serve(BigCatalogue());
        (string output, string[] shows) = Harness.Play(data, big.Address, "until CateListCanvas", "wait 0.5", "show", "click " + Cates + "2", "show");
        // With the large catalogue the loading screen ends early. After half a second more, tile 2
        // (花朵) must show its 100x110 head picture before the click opens its image list.
        Assert.Contains("*****should show  cate name is:花朵", output);
        Assert.Contains("100x110", Harness.Shown(shows[^2], Cates + "2/Image"));
        Assert.True(File.Exists(Path.Combine(data, "c2002_head.txt")));
        Assert.Equal("CateList/ImglistCanvas/TopBanner/Title/Text Text \"花朵\"", Harness.Shown(shows[^1], "CateList/ImglistCanvas/TopBanner/Title/Text"));
        Assert.NotNull(Harness.Shown(shows[^1], Images + "ImageRow(Clone)/BtnRight"));
    }

    [Fact]
    public void TheImageListShowsThumbnailsFetchesPicturesAndTellsOfANetworkError()
    {
        using CatalogueServer big = Harness.Serve(BigCatalogue());
        (string output, string[] shows) = Harness.Play(data, big.Address, "until CateListCanvas", "click " + Cates + "1", "show", "wait 1", "show",
            "click " + Images + "0/BtnLeft", "until NewWorkPlace", "click " + Shop + "TopBanner/Back", "wait 0.2", "show",
            (Action)big.Stop, "click " + Images + "0/BtnRight", "show", "until 网络异常");
        // shows[1]: a picture without its full image is drawn as the 50x55 thumbnail at 0.7 alpha,
        // with a spinner.
        Assert.Matches(@"Image\(50x55 .* RGBA\(1.000, 1.000, 1.000, 0.700\)\)$", Harness.Shown(shows[1], Images + "0/BtnLeft"));
        Assert.NotNull(Harness.Shown(shows[1], Images + "0/BtnLeft/SpinBackground"));
        // Row 99 holds pictures 198 and 199. One second before shows[2], its right button still
        // shows the small prefab, not the thumbnail.
        Assert.Contains("Image(small_prefab", Harness.Shown(shows[1], Images + "99/BtnRight"));
        Assert.Contains("Image(50x55", Harness.Shown(shows[2], Images + "99/BtnRight"));
        // After the picture was opened and closed, the list shows it at full 100x110 size.
        Assert.Matches(@"Image\(100x110 #\w+\)$", Harness.Shown(shows[4], Images + "0/BtnLeft"));
        Assert.True(File.Exists(Path.Combine(data, "c2001_x0.txt")));
        // With the server stopped, a click on an unfetched picture first shows a turned spinner,
        // then the download image with no spinner, and the 网络异常 label.
        Assert.Contains("Image(loading-background", Harness.Shown(shows[5], Images + "0/BtnRight/SpinBackground"));
        Assert.Contains(" turned ", Harness.Shown(shows[5], Images + "0/BtnRight/SpinBackground/spain"));
        Assert.Contains("Image(preLoading-downLoad", Harness.Shown(shows[^1], Images + "0/BtnRight/SpinBackground"));
        Assert.Null(Harness.Shown(shows[^1], Images + "0/BtnRight/SpinBackground/spain"));
        Assert.Contains("GUI.Label: 网络异常！", output);
    }

    [Fact]
    public void ATapFillsItsRegionAndTouchOrMousePansAndZooms()
    {
        (string output, string[] s) = Work(
            "tap 540 200", "show", TapLeft, "wait 0.3", "show", TapLine, "wait 0.3", "show",
            "drag 300 800 500 900", "show", "wait 0.6", "show",
            "pinch 540 800 200 300", "show", "pinch 540 800 200 1000", "show", "pinch 540 800 600 100", "show",
            "mouse 810 815", "wait 0.3", "show", "mousedrag 300 800 400 800", "wait 0.3", "show",
            "wheel 540 800 0.1", "show", "wheel 540 800 -0.1", "show", "click " + Shop + "TopBanner/Back");
        // Dumps s0 to s11 follow the shows in order: s0 after a tap outside the picture, s1 after
        // the left fill, s2 after a tap on the divider.
        Assert.DoesNotContain("Exception", output);
        Assert.NotEqual(Checksum(s[0], Place), Checksum(s[1], Place));
        Assert.Equal(Checksum(s[1], Place), Checksum(s[2], Place));
        // A touch drag leaves the panel offset, and 0.6 s later it is back, dumped with no offset
        // at all.
        Assert.Matches(@" @\((1199|1200)\.\d, (599|600)\.\d\)$", Harness.Shown(s[3], Panel));
        Assert.Equal(Panel, Harness.Shown(s[4], Panel));
        // Spreading two fingers from 200 to 1000 stops at scale 4; closing to 100 returns the
        // panel to no transform.
        Assert.EndsWith(" scale 2.4", Harness.Shown(s[5], Panel));
        Assert.EndsWith(" scale 4", Harness.Shown(s[6], Panel));
        Assert.Equal(Panel, Harness.Shown(s[7], Panel));
        // A mouse click fills the right region, and a mouse drag only moves the panel by the
        // drag's 100 points.
        Assert.NotEqual(Checksum(s[7], Place), Checksum(s[8], Place));
        Assert.Equal(Checksum(s[8], Place), Checksum(s[9], Place));
        Assert.Equal(Panel + " @(100.0, 0.0)", Harness.Shown(s[9], Panel));
        Assert.EndsWith(" scale 1.14", Harness.Shown(s[10], Panel));
        Assert.Equal(Panel, Harness.Shown(s[11], Panel));
        // Both regions are violet in the saved copy, the divider pixel stays black and a pixel
        // outside both regions stays white.
        Assert.Equal(Violet, Edited("c2001_p1", 25, 55));
        Assert.Equal(Violet, Edited("c2001_p1", 75, 55));
        Assert.Equal(new Color32(0, 0, 0, 255), Edited("c2001_p1", 49, 55));
        Assert.Equal(new Color32(255, 255, 255, 255), Edited("c2001_p1", 25, 95));
    }

    [Fact]
    public void UndoAndRedoTakeBackAndGiveBackAFill()
    {
        // Dumps: s0 before, s1 after an undo with nothing to undo, s2 after a fill, s3 after undo,
        // s4 after redo.
        string[] s = Work(
            "show", "click " + Shop + "TopBanner/Undo", "wait 0.2", "show", TapLeft, "wait 0.3", "show",
            "click " + Shop + "TopBanner/Undo", "wait 0.3", "show", "click " + Shop + "TopBanner/Redo", "wait 0.3", "show")
            .Shows.Select(show => Checksum(show, Place)).ToArray();
        Assert.Equal(s[0], s[1]);
        Assert.NotEqual(s[0], s[2]);
        Assert.Equal(s[0], s[3]);
        Assert.Equal(s[2], s[4]);
    }

    [Fact]
    public void AColourButtonChangesThePencilAndFadesTheBanner()
    {
        (string output, string[] s) = Work(
            "show", "click " + Shop + "Colors/Color2", "wait 0.5", "show", TapLeft, "wait 0.3", "click " + Shop + "TopBanner/Back");
        // The banner starts in the first theme colour. 0.5 s after Color2 it is 79, 227 and 193
        // over 255, and Undo gets 1 minus each of these values.
        Assert.EndsWith("RGBA(0.741, 0.059, 0.878, 1.000))", Harness.Shown(s[0], Shop + "TopBanner"));
        Assert.EndsWith("RGBA(0.310, 0.890, 0.757, 1.000))", Harness.Shown(s[1], Shop + "TopBanner"));
        Assert.EndsWith("RGBA(0.690, 0.110, 0.243, 1.000))", Harness.Shown(s[1], Shop + "TopBanner/Undo"));
        // The fill uses the newly picked colour, not the theme's first.
        Assert.Equal(new Color32(79, 227, 193, 255), Edited("c2001_p1", 25, 55));
        Assert.Contains("AudioSource.PlayOneShot: btn_click", output);
    }

    [Fact]
    public void BackSavesAColouredPictureAndShareShowsIt()
    {
        // s0 is the filled picture, s1 the image list after Back, and the last dump is the share
        // screen after the picture is reopened.
        string[] s = Work(
            TapLeft, "wait 0.3", "show", "click " + Shop + "TopBanner/Back", "wait 0.2", "show",
            "click " + Images + "0/BtnRight", "until NewWorkPlace", "click " + Shop + "TopBanner/Back", "wait 0.2",
            "click " + Images + "0/BtnLeft", "wait 0.2", "click " + Shop + "TopBanner/Share", "wait 0.2", "show").Shows;
        Assert.Equal(Checksum(s[0], Place), Checksum(s[1], Images + "0/BtnLeft"));
        Assert.Equal(Checksum(s[0], Place), Checksum(s[^1], "CateList/ShareCanvas/Frame/Panel/Picture"));
        Assert.True(File.Exists(Path.Combine(data, "c2001_p1_ed.txt")));
        Assert.True(File.Exists(Path.Combine(data, "c2001_p2.txt")));
        // A picture that was opened but not coloured gets its downloaded file and no "_ed" copy.
        Assert.False(File.Exists(Path.Combine(data, "c2001_p2_ed.txt")));
    }

    [Fact]
    public void TheShareScreenSavesToTheAlbumSharesAndGoesBack()
    {
        (string output, string[] s) = Work(
            TapLeft, "wait 0.3", "click " + Shop + "TopBanner/Share", "click " + Bar + "Save", "wait 0.2", "show", "wait 2.2", "show",
            "click " + Bar + "Share", "click " + Bar + "WorkShop", "wait 0.2", "show",
            "click " + Shop + "TopBanner/Share", "click " + Bar + "MyWork", "wait 0.2", "show");
        // The saved notice is shown 0.2 s after Save and is gone 2.2 s later.
        Assert.Contains("GUI.Label: 作品已经保存", s[0]);
        Assert.DoesNotContain("GUI.Label", s[1]);
        // The album copy keeps the picture's 100 width and the shared copy its 110 height.
        Assert.Equal(100, Harness.Picture(Assert.Single(Directory.GetFiles(Path.Combine(data, "小涂鸦"), "small_paint_*.jpg"))).width);
        Assert.Equal(110, Harness.Picture(Assert.Single(Directory.GetFiles(data, "share*.jpg"))).height);
        Assert.Contains("OnShareResultHandler:Success", output);
        Assert.NotNull(Harness.Shown(s[2], Place));
        Assert.NotNull(Harness.Shown(s[3], Works + "MyworkRow(Clone)/BtnLeft"));
    }

    [Fact]
    public void MyWorkListsColouredPicturesAndOpensThem()
    {
        // The until step after reopening gives s0, so s1 is the second picture filled, s2 My Work,
        // s3 the reopened work and s4 the list after Back.
        string[] s = Work(
            TapLeft, "wait 0.3", "click " + Shop + "TopBanner/Back", "click " + Images + "0/BtnRight", "until NewWorkPlace",
            TapLeft, "wait 0.3", "show", "click " + Shop + "TopBanner/Share", "click " + Bar + "MyWork", "wait 0.2", "show",
            "click " + Works + "0/BtnRight", "wait 0.2", "show", "click " + Shop + "TopBanner/Back", "wait 0.2", "show").Shows;
        Assert.Contains("100x110", Harness.Shown(s[2], Works + "MyworkRow(Clone)/BtnLeft"));
        // The row's right button shows the picture coloured last.
        Assert.Equal(Checksum(s[1], Place), Checksum(s[2], Works + "MyworkRow(Clone)/BtnRight"));
        Assert.Equal(Checksum(s[1], Place), Checksum(s[3], Place));
        Assert.NotNull(Harness.Shown(s[4], Works + "0/BtnRight"));
        Assert.Null(Harness.Shown(s[4], Place));
    }

    [Fact]
    public void ASecondRunRestoresTheCategoriesAndTheColouredPictures()
    {
        // The first session colours a picture and goes back, which saves its state to the data
        // folder.
        string[] first = Work(TapLeft, "wait 0.3", "show", "click " + Shop + "TopBanner/Back").Shows;
        // No server address: the second session must work from what the first saved.
        string[] s = Harness.Play(data, null, "wait 0", "show", "until CateListCanvas", "click " + Cates + "1", "show").Shows;
        // A saved catalogue changes the loading text from the first-run one.
        Assert.Equal("LoadingProgressBar/Text Text \"正在加载资源信息...\"", Harness.Shown(s[0], "LoadingProgressBar/Text"));
        Assert.Equal(Cates + "3/BottomPanel/Text Text \"房子\"", Harness.Shown(s[1], Cates + "3/BottomPanel/Text"));
        Assert.Equal(Checksum(first[0], Place), Checksum(s[2], Images + "0/BtnLeft"));
        Assert.Contains("Image(50x55", Harness.Shown(s[2], Images + "0/BtnRight"));
    }
}
