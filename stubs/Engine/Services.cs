/*
 * Stand-in for the engine's services (Unity can't run here): log, application settings,
 * preferences in a file, time, screen, input fed by the host, rectangle mapping of screen points,
 * HTTP downloads, immediate-mode labels and sound, each with only what the scripts call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        // The setting PERSISTENT_DATA_PATH, else ./persistent.
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    // Kept as JSON in a file in the persistent data folder; Save writes it.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs => prefs ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, object>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => Prefs.TryGetValue(key, out object v) && v is string s ? s : "";
        public static int GetInt(string key) => Prefs.TryGetValue(key, out object v) && v is long l ? (int)l : 0;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void SetInt(string key, int value) => Prefs[key] = (long)value;
        public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)Host.clock.Elapsed.TotalSeconds;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, where Unity reports the real screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static bool down, up;
        internal static float wheel;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Only button 0 can be pressed here; Unity reports every button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Any other axis gives 0, where Unity throws for an axis that isn't set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? wheel : 0;
    }

    // A camera that changes nothing: screen points map straight onto the canvases.
    public class Camera : Component
    {
        public static Camera main { get; } = new Camera();
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.FromScreen(screenPoint);
            return true;
        }

        /// <summary>
        /// The rectangle's rotation is not taken into account, unlike Unity.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => rect.rect.Contains(rect.FromScreen(screenPoint));
    }

    // An HTTP GET in the background; error is null on success.
    public class WWW
    {
        /// <summary>
        /// Requests give up after 10 seconds; Unity's WWW sets no such limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Task<(byte[], string)> request;

        public WWW(string url)
        {
            request = Get(url);
        }

        static async Task<(byte[], string)> Get(string url)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url);
                if (!response.IsSuccessStatusCode) return (null, (int)response.StatusCode + " " + response.ReasonPhrase);
                return (await response.Content.ReadAsByteArrayAsync(), null);
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }

        // Lets go of the downloaded data; the request can't be read after it.
        public void Dispose() => request = null;

        public bool isDone => request.IsCompleted;
        public string error => request.Result.Item2;
        public byte[] bytes => request.Result.Item1 ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }
    }

    public enum TextAnchor { UpperCenter, MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    // Labels are drawn each frame in OnGUI; a text is written to the output when it appears.
    public static class GUI
    {
        internal static List<string> shown = new List<string>(), before = new List<string>();
        public static Color color = Color.white, backgroundColor = Color.white;
        public static IReadOnlyList<string> Labels => before;
        /// <summary>
        /// The position and style are ignored and nothing is drawn.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => shown.Add(text);
    }

    public class AudioClip : Object { }

    public class AudioSource : MonoBehaviour
    {
        /// <summary>
        /// Nothing is played, unlike Unity, and the volume is ignored.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => Debug.Log("AudioSource.PlayOneShot: " + clip.name);
    }

    public class AndroidJavaObject { }

    public class AndroidJavaClass : AndroidJavaObject { }
}
