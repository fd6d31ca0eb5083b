/*
 * In-process tests of ApplicationModel, the model types, NetWorkRequest's merge and
 * PublicToolController's file helpers, with no server. The fields keep the model's two static list
 * references from before each test, and Dispose puts those references back after tests that assign
 * new lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The model's own rules, in-process. Each test puts back the model's lists as it found them.
public class ModelTests : IDisposable
{
    /// <summary>
    /// Captured at construction, before the test body runs, so FirstRun sees the lists as the
    /// program started them.
    /// </summary>
    readonly List<CateResource> savedList = ApplicationModel.CateResourceList;
    readonly List<ColorTheme> savedThemes = ApplicationModel.ColorThemes;

    public void Dispose()
    {
        ApplicationModel.CateResourceList = savedList;
        ApplicationModel.ColorThemes = savedThemes;
    }

    /// <summary>
    /// Makes a picture whose id is its imageId, with "u/" and "t/" prefixed paths and a "_s"
    /// thumbnail path. The two flags are read back through hasDownloaded and thumbnailHasDownload.
    /// </summary>
    static ResourceImg Img(string id, string path, bool downloaded = false, bool thumbnail = false) =>
        new ResourceImg(path, "png", id, id, "u/" + path, downloaded, false, "t/" + path, path + "_s", thumbnail);

    [Fact]
    public void FirstRunStartsFromTheBuiltInCategoryAndFourThemes()
    {
        // Only valid while nothing in the process has assigned new lists or loaded saved state.
        Assert.True(ApplicationModel.isFirstLoad);
        Assert.Equal(1001, Assert.Single(savedList).cid);
        Assert.Same(savedList[0], ApplicationModel.currentCategroy);
        Assert.Equal("94db1580568e8c45ee1498cfc0005c37", ApplicationModel.currentImg.path);
        Assert.True(ApplicationModel.currentImg.isPrefab && ApplicationModel.currentImg.hasDownloaded);
        Assert.Equal(4, savedThemes.Count);
        // Matches JobTests' Violet.
        Assert.Equal("#bd0fe0ff", savedThemes[0].Colors[0]);
        Assert.Equal(100, ApplicationModel.GetTex2dFromImg(ApplicationModel.currentImg).width);
    }

    [Fact]
    public void ShouldShowWantsTheHeadPictureAndOneDownloadedImage()
    {
        ResourceImg head = Img("h", "h", downloaded: true);
        // Cases in order: head not fetched, no pictures, nothing fetched, only a thumbnail
        // fetched, and only a picture fetched. Only the last two show.
        Assert.False(new CateResource(1, "a", Img("h", "h"), new List<ResourceImg> { Img("a", "a", thumbnail: true) }).ShouldShow());
        Assert.False(new CateResource(1, "a", head, new List<ResourceImg>()).ShouldShow());
        Assert.False(new CateResource(1, "a", head, new List<ResourceImg> { Img("a", "a"), Img("b", "b") }).ShouldShow());
        Assert.True(new CateResource(1, "a", head, new List<ResourceImg> { Img("a", "a"), Img("b", "b", thumbnail: true) }).ShouldShow());
        Assert.True(new CateResource(1, "a", head, new List<ResourceImg> { Img("a", "a", downloaded: true) }).ShouldShow());
    }

    [Fact]
    public void MergeUpdatesLocalEntriesAndClearsTheirFlags()
    {
        ResourceImg kept = Img("a", "a", downloaded: true, thumbnail: true);
        ResourceImg moved = Img("b", "b", downloaded: true, thumbnail: true);
        // A picture marked edited, to check that the merge clears that flag too.
        moved.SetEdited();
        CateResource local = new CateResource(7, "old", Img("h", "h", downloaded: true), new List<ResourceImg> { kept, moved });
        ApplicationModel.CateResourceList = new List<CateResource> { local };

        ResourceImg newHead = Img("h", "h2");
        CateResource fromServer = new CateResource(7, "new", newHead, new List<ResourceImg> { Img("a", "a"), Img("b", "b2"), Img("c", "c") });
        // Category 7 exists locally. Picture a keeps its path and so keeps its flags, b moves to
        // b2 and loses them, and c is new.
        NetWorkRequest.MergeCateResource(fromServer, NetWorkRequest.GetCateResourceById(7));
        // Category 8 has no local entry, so the merge appends it after 7.
        NetWorkRequest.MergeCateResource(new CateResource(8, "added", Img("g", "g"), new List<ResourceImg>()), NetWorkRequest.GetCateResourceById(8));

        Assert.Equal("new", local.name);
        Assert.True(kept.hasDownloaded && kept.thumbnailHasDownload);
        Assert.Equal("b2", moved.path);
        Assert.False(moved.hasDownloaded || moved.hasEdited || moved.thumbnailHasDownload);
        Assert.Equal("c", local.imgList[2].imageId);
        Assert.Equal("h2", local.headImg.path);
        // The head's path changed from h to h2, so it counts as not fetched.
        Assert.False(local.headImg.hasDownloaded);
        Assert.Equal(8, ApplicationModel.CateResourceList[1].cid);

        // A head with a different imageId replaces the local head.
        NetWorkRequest.MergeCateResource(new CateResource(7, "new", Img("other", "o"), new List<ResourceImg>()), local);
        Assert.Equal("other", local.headImg.imageId);
    }

    [Fact]
    public void LoadingCountsMissingHeadPicturesAndThumbnails()
    {
        // Mixes a head that is not fetched, a null head and pictures with each flag set, so the
        // count must come to 4 without throwing.
        ApplicationModel.CateResourceList = new List<CateResource>
        {
            new CateResource(1, "a", Img("h", "h"), new List<ResourceImg> { Img("a", "a"), Img("b", "b", thumbnail: true), Img("c", "c", downloaded: true) }),
            new CateResource(2, "b", null, new List<ResourceImg> { Img("d", "d") }),
        };
        Assert.Equal(4, ApplicationModel.GetDownloadCountInLoading());
    }

    [Fact]
    public void FilesAreKeptOrReplacedAndReadUnderTheirBareName()
    {
        string name = "tool-" + Guid.NewGuid().ToString("N");
        // A file that is not there reads as null, not as an exception.
        Assert.Null(PublicToolController.FileReaderBytes(name));
        PublicToolController.FileCreatorBytes(new byte[] { 1 }, name);
        // Without the third argument, an existing file is kept: the second write is ignored.
        PublicToolController.FileCreatorBytes(new byte[] { 2 }, name);
        Assert.Equal(new byte[] { 1 }, PublicToolController.FileReaderBytes(name));
        PublicToolController.FileCreatorBytes(new byte[] { 3 }, name, true);
        Assert.Equal(new byte[] { 3 }, PublicToolController.FileReaderBytes(name));
        PublicToolController.FileCopier(name, name + "_copy");
        Assert.Equal(new byte[] { 3 }, PublicToolController.FileReaderBytes(name + "_copy"));
        Assert.Throws<FileNotFoundException>(() => PublicToolController.FileCopier(name + "_none", name));

        // The jpg and png writers always replace, and put the extension on the file name that
        // FileReaderBytes leaves bare.
        PublicToolController.FileCreatorBytesForJpg(new byte[] { 4 }, name);
        PublicToolController.FileCreatorBytesForJpg(new byte[] { 5 }, name);
        PublicToolController.FileCreatorBytesForPng(new byte[] { 6 }, name);
        PublicToolController.FileCreatorBytesForPng(new byte[] { 7 }, name);
        Assert.Equal(new byte[] { 5 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, name + ".jpg")));
        Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, name + ".png")));
    }
}
