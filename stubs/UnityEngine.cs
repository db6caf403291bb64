// Stand-in for the Unity engine (UnityEngine): only the types and members that the game's scripts
// and the host example call. It is plain: no renderer, no sound, no contact detection; the frame
// loop that drives it is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal bool destroyed;

        /// <summary>
        /// False for a destroyed or missing object.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.destroyed;
        }

        /// <summary>
        /// Copies the original's GameObject with all its components, adds the copy to the scene
        /// active and returns the copy's component of the original's type.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = ((Component)original).gameObject;
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.transform.position = position;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copy.Attach(component.Clone());
            }
            Engine.Awake(copy);
            return copy.GetComponent(original.GetType());
        }

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.Remove((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Engine.kept.Add((GameObject)target);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";

        public bool activeInHierarchy = true;

        public Transform transform;

        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            this.transform = this.AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;

        public Renderer renderer => this.GetComponent<Renderer>();

        public Rigidbody rigidbody => this.GetComponent<Rigidbody>();

        public Collider collider => this.GetComponent<Collider>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            this.Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            this.components.Add(component);
        }

        public Component GetComponent(Type type)
        {
            return this.components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)this.GetComponent(typeof(T));
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => this.gameObject.transform;

        public string tag => this.gameObject.tag;

        public Renderer renderer => this.gameObject.renderer;

        public Rigidbody rigidbody => this.gameObject.rigidbody;

        public Collider collider => this.gameObject.collider;

        public Component GetComponent(Type type)
        {
            return this.gameObject.GetComponent(type);
        }

        public T GetComponent<T>() where T : Component
        {
            return this.gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)this.MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;

        public void Translate(Vector3 translation)
        {
            this.position = this.position + translation;
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine at once up to its first yield; the frame loop goes on with it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return this.StartCoroutine(routine);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public bool useGravity = true;

        public bool isKinematic;

        /// <summary>
        /// A force over one step of 0.02 s on a mass of 1.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            this.velocity = this.velocity + force * 0.02f;
        }
    }

    public class Collider : Component
    {
        public Bounds bounds;
    }

    public class Renderer : Component
    {
        public Material material = new Material();

        public Bounds bounds;

        /// <summary>
        /// A copy has a material of its own, so one ball turning red leaves the others.
        /// </summary>
        internal override Component Clone()
        {
            Renderer copy = (Renderer)base.Clone();
            copy.material = new Material();
            copy.material.color = this.material.color;
            return copy;
        }
    }

    public class Material
    {
        public Color color;
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Camera : Component
    {
        public float orthographicSize;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        /// <summary>
        /// Maps the screen onto an orthographic view reaching orthographicSize from the centre to
        /// the top edge.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return this.transform.position + new Vector3(
                (position.x * 2 - Screen.width) / Screen.height * this.orthographicSize,
                (position.y * 2 - Screen.height) / Screen.height * this.orthographicSize,
                position.z);
        }
    }

    /// <summary>
    /// Stands in for the sound device.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("playing: " + this.clip.name);
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Texture2D : Object
    {
    }

    public class GUIStyle
    {
    }

    public class Collision
    {
        public GameObject gameObject;

        public Collision(GameObject other)
        {
            this.gameObject = other;
        }

        public Transform transform => this.gameObject.transform;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public struct Vector3
    {
        public float x;

        public float y;

        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 right => new Vector3(1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new Color(1, 0, 0, 1);

        public static Color magenta => new Color(1, 0, 1, 1);

        public static Color white => new Color(1, 1, 1, 1);

        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1);
    }

    /// <summary>
    /// Where a GUI element would be drawn; with no renderer, nothing reads it.
    /// </summary>
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    /// <summary>
    /// Records each element of the pass for the host to show, and answers with the host's pending
    /// click and typed text.
    /// </summary>
    public static class GUI
    {
        public static List<string> drawn = new List<string>();

        public static string click;

        public static string typed;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            drawn.Add("label: " + text);
        }

        /// <summary>
        /// True for the first button of the pass whose text starts with the pending click.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            drawn.Add("button: " + text);
            if (click == null || !text.StartsWith(click))
            {
                return false;
            }
            click = null;
            return true;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            if (typed != null)
            {
                text = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
            }
            drawn.Add("field: " + text);
            return text;
        }

        public static void DrawTexture(Rect position, Texture2D image)
        {
            drawn.Add("texture");
        }
    }

    public static class Screen
    {
        public static int width;

        public static int height;
    }

    public enum KeyCode
    {
        Space, KeypadEnter, LeftArrow, RightArrow, F5, L, P, Q
    }

    /// <summary>
    /// The host holds and releases keys between frames.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();

        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        static HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static float GetAxis(string axisName)
        {
            return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
        }

        public static void Hold(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
            up.Add(key);
        }

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime;

        internal static float time;
    }

    public static class Application
    {
        public static void LoadLevel(int index)
        {
            Engine.nextLevel = index;
        }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// max is left out; min comes back when max &lt;= min.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Every live object of the type, the host's inactive prefabs included.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Engine.objects.Where(type.IsInstanceOfType).ToArray();
        }
    }
}
