/*
 * Creates a new GameObject carrying this component, stores it in the static Instance field and
 * gives it a placeholder texture from bundled resources; each call builds another object and
 * overwrites Instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Async image download.
/// 异步加载图形资源
/// </summary>
public class AsyncImageDownload : MonoBehaviour {

    public static AsyncImageDownload Instance = null;

    public Texture placeholder;

    /// <summary>
    /// Creates the singleton.
    /// </summary>
    /// <returns>The singleton.</returns>
    public static AsyncImageDownload CreateSingleton()
    {
        GameObject img = new GameObject();
        AsyncImageDownload download = img.AddComponent<AsyncImageDownload>();
        Instance = download;

        download.placeholder = Resources.Load<Texture>("Category/imageData/jiaozhunwangge");
        return download;
    }

    
}
