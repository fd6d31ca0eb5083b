/*
 * Stand-in for the engine's UI, events, pointer data and scene loading (Unity can't run here):
 * the members the scripts call. Nothing is drawn; the host reads these components to show them.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        // An object's copy gets its own event with the same listeners.
        internal UnityEvent Copy()
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = new List<UnityAction>(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene replaces the current one at the start of the next frame.
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}

namespace UnityEngine.SocialPlatforms
{
    // Named by a script's using directive; nothing in it is called.
    public interface ILocalUser { }
}
