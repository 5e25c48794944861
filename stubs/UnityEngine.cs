// Stand-in for the Unity engine, which can't be had here: only what the game's scripts call, plus
// Host, which plays the engine's part (scenes, frames, input) for example/ and tests/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

#pragma warning disable 660, 661

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static T FindObjectOfType<T>() where T : Object
        {
            // Inactive objects are found too here, unlike Unity, whose FindObjectOfType skips
            // them.
            return Host.Components().OfType<T>().FirstOrDefault();
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T[] GetComponents<T>()
        {
            return gameObject.components.OfType<T>().ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // The engine calls its messages by name, private or not.
        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Objects.Add(this);
        }

        /// <summary>
        /// No Awake runs here when a component is added; only a scene load sends Awake, whereas
        /// Unity calls it at once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        // "A/B" finds an object named B whose parent is named A.
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            // Inactive objects match as well in this stub, while Unity's GameObject.Find returns
            // only active ones.
            return Host.Objects.FirstOrDefault(o => IsAt(o.transform, names, names.Length - 1));
        }

        static bool IsAt(Transform transform, string[] names, int i)
        {
            return i < 0 || (transform != null && transform.name == names[i] && IsAt(transform.parent, names, i - 1));
        }
    }

    public class Transform : Component
    {
        Transform m_Parent;
        List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                // Assigning null throws here and the old parent keeps the child in its list,
                // whereas Unity detaches the child to the scene root.
                m_Parent = value;
                value.m_Children.Add(this);
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Vector3 position
        {
            // This stub only adds up localPosition along the parents, ignoring the rotation and
            // scale Unity applies.
            get { return parent == null ? localPosition : parent.position + localPosition; }
        }
    }

    public class Camera : MonoBehaviour
    {
        public static Camera main
        {
            get { return FindObjectOfType<Camera>(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The point comes back unchanged here, with none of the camera projection Unity
            // applies.
            return position;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Collider2D : Component
    {
        internal bool Contains(Vector2 point)
        {
            Vector3 center = transform.position;
            // Every collider here is a fixed 1×1 box around its transform's position, ignoring the
            // size and offset a Unity BoxCollider2D has.
            return Math.Abs(point.x - center.x) <= 0.5f && Math.Abs(point.y - center.y) <= 0.5f;
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return Host.Colliders(point).FirstOrDefault();
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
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

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public class SerializeField : Attribute
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            // A fixed step of 1/60 s, or 1/targetFrameRate when that is set, instead of Unity's
            // measured frame time; two seconds thus take about 120 frames.
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); }
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            // Only sends OnApplicationQuit to the behaviours and returns; the process keeps
            // running, unlike a Unity player, which exits.
            Host.Send("OnApplicationQuit");
        }
    }

    public enum KeyCode
    {
        D
    }

    public enum TouchPhase
    {
        Began, Stationary, Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static KeyCode? key;

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode code)
        {
            return key == code;
        }
    }

    // Keeps the ints in PlayerPrefs.txt in the working folder, so they survive a restart.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, int> Read()
        {
            var values = new Dictionary<string, int>();
            if (File.Exists(FileName))
            {
                foreach (string line in File.ReadAllLines(FileName))
                {
                    string[] pair = line.Split('=');
                    values[pair[0]] = int.Parse(pair[1]);
                }
            }

            return values;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            File.Delete(FileName);
        }
    }

    public class AsyncOperation
    {
        internal int index;
        internal int steps;
        public bool allowSceneActivation = true;

        public float progress
        {
            get { return Math.Min(steps, 9) / 10f; }
        }
    }

    // Scenes are registered by name, their index being the order registered, as in build settings.
    public static class Host
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static OrderedDictionary<string, Action> Scenes = new OrderedDictionary<string, Action>();
        internal static int Active = -1;
        internal static int Pending = -1;
        internal static AsyncOperation Loading;

        public static void AddScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        internal static IEnumerable<Component> Components()
        {
            return Objects.SelectMany(o => o.components);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Components().OfType<MonoBehaviour>().ToList();
        }

        internal static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                behaviour.Call(message);
            }
        }

        internal static IEnumerable<Collider2D> Colliders(Vector2 point)
        {
            return Components().OfType<Collider2D>().Where(c => c.Contains(point));
        }

        // Start before the first Update, Update, then the background load and a pending scene load.
        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }

            // Update reaches behaviours on inactive objects too, while Unity skips those.
            Send("Update");
            if (Loading != null)
            {
                if (Loading.progress < 0.9f)
                {
                    Loading.steps++;
                }
                else if (Loading.allowSceneActivation)
                {
                    Pending = Loading.index;
                    Loading = null;
                }
            }

            if (Pending >= 0)
            {
                Load(Pending);
            }
        }

        // The old scene's objects all get OnDestroy, then the new ones are all made before any Awake.
        static void Load(int index)
        {
            Pending = -1;
            Send("OnDestroy");
            foreach (GameObject o in Objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }

            Objects.Clear();
            Active = index;
            Scenes.GetAt(index).Value();
            Send("Awake");
        }

        // A touch held at a point: Began, then Stationary, then Ended on the last frame.
        public static void Touch(Vector2 position, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                TouchPhase phase = i == 0 ? TouchPhase.Began : (i == frames - 1 ? TouchPhase.Ended : TouchPhase.Stationary);
                Input.touches = new[] { new Touch { phase = phase, position = position } };
                Frame();
            }

            Input.touches = new Touch[0];
        }

        public static void Key(KeyCode code)
        {
            Input.key = code;
            Frame();
            Input.key = null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string name)
        {
            // An unregistered name gives index -1 and nothing loads, with no error logged as Unity
            // would.
            Host.Pending = Host.Scenes.IndexOf(name);
        }

        public static AsyncOperation LoadSceneAsync(int index)
        {
            Host.Loading = new AsyncOperation { index = index };
            return Host.Loading;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Host.Scenes.GetAt(Host.Active).Key };
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get { return FindObjectOfType<EventSystem>(); }
        }

        // Hits the 2D colliders under the point, as a Physics2DRaycaster does.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (Collider2D collider in Host.Colliders(Camera.main.ScreenToWorldPoint(eventData.position)))
            {
                raycastResults.Add(new RaycastResult { gameObject = collider.gameObject });
            }
        }
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
