/*
 * In-process checks of shared objects that no scene reaches: the download singleton with its
 * placeholder art, the category tile's instance lookup, and the sound controller's forbid clip.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The shared objects no screen of the example reaches, in-process on the engine stand-in.
public class SharedObjectTests
{
    [Fact]
    public void SharedObjectsFindTheirArtTheirTileAndTheirSound()
    {
        AsyncImageDownload download = AsyncImageDownload.CreateSingleton();
        Assert.Same(download, AsyncImageDownload.Instance);
        Assert.Equal("jiaozhunwangge", download.placeholder.name);

        CateDataController tile = new GameObject().AddComponent<CateDataController>();
        // Cleared so that Instance() must find the tile just created rather than return an earlier
        // one.
        CateDataController.myInstance = null;
        Assert.Same(tile, CateDataController.Instance());

        GameObject sound = new GameObject();
        sound.AddComponent<AudioSource>();
        WidgetSoundController controller = sound.AddComponent<WidgetSoundController>();
        Host.Set(controller, "btnForbid", new AudioClip { name = "btn_forbid" });
        // A frame runs before WidgetSoundController.instance is used, so the component is started
        // by then.
        Host.Frame();
        TextWriter console = Console.Out;
        StringWriter played = new StringWriter();
        // Console output is captured to see which clip plays; finally restores the console even if
        // the call throws.
        Console.SetOut(played);
        try { WidgetSoundController.instance.playBtnForbid(); }
        finally { Console.SetOut(console); }
        Assert.Contains("btn_forbid", played.ToString());
    }
}
