/*
 * Stand-in for the engine's object model (Unity can't run here): objects, game objects with their
 * components, behaviours with coroutines, and transforms. Host.cs runs them frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        // Destruction takes effect at the end of the frame's Update step.
        public static void Destroy(Object obj)
        {
            // A component is turned into its game object here, so destroying a component dooms the
            // whole object, where Unity removes only that component.
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) Host.doomed.Add(go);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            // Only a game object can be copied: a component passed in fails this cast, where Unity
            // copies its object and returns the matching component; worldPositionStays is ignored.
            return (T)(Object)Host.Clone((GameObject)(Object)original, parent);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Host.Behaviours().FirstOrDefault(type.IsInstanceOfType);
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, template;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform, where Unity gives a plain Transform.
            transform = (Transform)Attach(new RectTransform());
            Host.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !template && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            if (!Host.loading) Host.Wake(this);
            return c;
        }

        internal Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (Host.loading) return;
            if (was && !activeInHierarchy) Host.Disable(this);
            else if (!was && activeInHierarchy) Host.Wake(this);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started, enabledNow;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.stack.Push(routine);
            coroutines.Add(c);
            Host.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> ready;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 position3;
        [SerializeField] Vector3 scale3 = Vector3.one;
        [SerializeField] float angle;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => position3; set => position3 = value; }
        public Vector3 localScale { get => scale3; set => scale3 = value; }
        // The turn about the forward axis, in degrees.
        public Vector3 localEulerAngles => new Vector3(0, 0, angle);
        /// <summary>
        /// The world position applies each parent's position and x and y scale but no rotation,
        /// unlike Unity.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.ToWorld(localPosition);
        public int childCount => children.Count;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        /// <summary>
        /// worldPositionStays is ignored and the local position is always kept, so the world
        /// position can move, unlike Unity with true; the parent setter acts the same.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Host.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Host.roots.Add(gameObject);
        }

        internal Vector3 ToWorld(Vector3 p)
        {
            Vector3 inParent = new Vector3(localPosition.x + localScale.x * p.x, localPosition.y + localScale.y * p.y, localPosition.z + p.z);
            return parent == null ? inParent : parent.ToWorld(inParent);
        }

        internal Vector2 FromScreen(Vector2 p)
        {
            if (parent != null) p = parent.FromScreen(p);
            return new Vector2((p.x - localPosition.x) / localScale.x, (p.y - localPosition.y) / localScale.y);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public Transform FindChild(string n) => Find(n);

        /// <summary>
        /// Only the z part of the axis counts, unlike Unity, which turns about any axis.
        /// </summary>
        public void Rotate(Vector3 axis, float degrees) => angle = (angle + axis.z * degrees) % 360f;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 size = new Vector2(100, 100);
        [SerializeField] Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        // The anchors sit at the parent's pivot, so the anchored position is the local one.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get => pivotPoint; set => pivotPoint = value; }
        public Rect rect => new Rect(-pivotPoint.x * size.x, -pivotPoint.y * size.y, size.x, size.y);
    }
}
