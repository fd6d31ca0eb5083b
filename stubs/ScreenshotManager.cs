/*
 * Stand-in for the phone's photo album plug-in, which can't be had here: SaveImage encodes the
 * texture as the given type into <persistentDataPath>/<album>/<name>.<type> and raises
 * OnImageSaved with that path.
 */
using System;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    public static event Action<string> OnImageSaved;

    public static void SaveImage(Texture2D texture, string fileName, string albumName, string fileType)
    {
        string folder = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + "." + fileType);
        File.WriteAllBytes(path, fileType == "png" ? texture.EncodeToPNG() : texture.EncodeToJPG());
        OnImageSaved?.Invoke(path);
    }
}
