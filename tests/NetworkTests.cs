/*
 * In-process tests of NetWorkRequest coroutines, run to completion by Harness.Run, some against a
 * server on the fixed Harness.HostPort. The constructor swaps in copies of the model's lists so
 * the calls can change them, and Dispose restores the originals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The server calls that the loading screen doesn't make, in-process against the server stand-in.
public class NetworkTests : IDisposable
{
    readonly List<CateResource> savedList = ApplicationModel.CateResourceList;
    readonly List<ColorTheme> savedThemes = ApplicationModel.ColorThemes;

    public NetworkTests()
    {
        ApplicationModel.CateResourceList = new List<CateResource>(savedList);
        ApplicationModel.ColorThemes = new List<ColorTheme>(savedThemes);
    }

    public void Dispose()
    {
        ApplicationModel.CateResourceList = savedList;
        ApplicationModel.ColorThemes = savedThemes;
    }

    [Fact]
    public void ColorsAndCategoriesComeFromTheServer()
    {
        // The fixed port is the one the model's picture URLs use, as the url assert below checks.
        using (Harness.Serve(port: Harness.HostPort))
        {
            Harness.Run(NetWorkRequest.loadColors());
            // Of the two cids only 2003 is added. Its name comes from the server's category data,
            // 房子, not from the "x" in this list.
            Harness.Run(NetWorkRequest.GetCategoryCidList("{\"status\":0,\"msg\":\"ok\",\"data\":[{\"name\":\"x\",\"cid\":2003},{\"name\":\"y\",\"cid\":9999}]}"));
        }
        Assert.Equal(new[] { "t1", "t2", "t3", "t4" }, ApplicationModel.ColorThemes.ConvertAll(t => t.ColorThemeId));
        Assert.Equal(9, ApplicationModel.ColorThemes[0].Colors.Count);
        Assert.Equal(new[] { 1001, 2003 }, ApplicationModel.CateResourceList.ConvertAll(c => c.cid));
        Assert.Equal("房子", ApplicationModel.CateResourceList[1].name);
        Assert.StartsWith("http://127.0.0.1:" + Harness.HostPort + "/img/", ApplicationModel.CateResourceList[1].imgList[0].url);
    }

    [Fact]
    public void DownloadsWaitForTheCategoriesNotYetShown()
    {
        using (Harness.Serve(port: Harness.HostPort))
        {
            Harness.Run(NetWorkRequest.GetImageListByCategoryId(2002));
            Harness.Run(NetWorkRequest.downLoadImageByCategory());
        }
        // Index 1 is 2002, the only category added after the built-in one.
        CateResource flowers = ApplicationModel.CateResourceList[1];
        Assert.True(flowers.headImg.hasDownloaded && flowers.imgList[0].hasDownloaded);
        // Only the head and the first picture are fetched; the second stays for later.
        Assert.False(flowers.imgList[1].hasDownloaded);
        Assert.NotNull(PublicToolController.FileReaderBytes("c2002_p1"));
    }

    [Fact]
    public void ADownServerLeavesTheModelAsItWas()
    {
        // No server is started, so both calls fail and must leave the lists equal to the copies
        // made in the constructor.
        Harness.Run(NetWorkRequest.loadColors());
        Harness.Run(NetWorkRequest.GetImageListByCategoryId(2001));
        Assert.Equal(savedThemes, ApplicationModel.ColorThemes);
        Assert.Equal(savedList, ApplicationModel.CateResourceList);
    }
}
