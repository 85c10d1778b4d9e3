// Stand-in for the Unity engine, the host of the game: only the members that the project calls, and
// Host, the engine's frame loop (Awake, Start, Update, coroutines, OnDestroy), which the start and the
// tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        /// <summary>
        /// Exact comparison, whereas Unity's == treats vectors within a tiny distance as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => HashCode.Combine(x, y);
    }

    public struct Vector3Int
    {
        public int x, y, z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // Held as Euler angles in degrees; applied as Unity does: roll (z), then pitch (x), then yaw (y).
    public struct Quaternion
    {
        Vector3 euler;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float c = MathF.Cos(q.euler.z * Mathf.Deg2Rad), s = MathF.Sin(q.euler.z * Mathf.Deg2Rad);
            v = new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
            c = MathF.Cos(q.euler.x * Mathf.Deg2Rad);
            s = MathF.Sin(q.euler.x * Mathf.Deg2Rad);
            v = new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
            c = MathF.Cos(q.euler.y * Mathf.Deg2Rad);
            s = MathF.Sin(q.euler.y * Mathf.Deg2Rad);
            return new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Floor(float f) => MathF.Floor(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float InverseLerp(float a, float b, float value) => a == b ? 0 : Clamp((value - a) / (b - a), 0, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public class Object
    {
        public string name;

        // Destroying an object ends its behaviours and its children's, each told through OnDestroy.
        public static void Destroy(Object obj)
        {
            // Acts at once and only on GameObjects, removing their behaviours and calling
            // OnDestroy; Unity defers destruction to the end of the frame and also destroys
            // components and the object itself.
            if (obj is GameObject g)
            {
                foreach (MonoBehaviour m in g.transform.GetComponentsInChildren<MonoBehaviour>())
                {
                    Host.Remove(m);
                }
            }
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            // Only sets the flag: no OnEnable or OnDisable runs, and Host checks each object's own
            // flag, so children of an inactive object keep updating, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                // Awake runs here even for an inactive object, whereas Unity delays Awake until
                // the object becomes active.
                Host.Add(m);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are included, while Unity's GetComponentsInChildren skips them by
            // default.
            List<T> found = new List<T>(gameObject.components.OfType<T>());
            for (int i = 0; i < transform.childCount; i++)
            {
                found.AddRange(transform.GetChild(i).GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;
        public Transform parent;
        List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Only parent positions add up; parent rotation and scale are ignored, unlike Unity's
            // Transform.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 forward => Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z) * Vector3.forward;
        public int childCount => children.Count;

        public void Rotate(Vector3 eulers)
        {
            eulerAngles += eulers;
        }

        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() => parent.children.IndexOf(this);
    }

    public class Camera : Component
    {
        public static Camera main;

        public Camera()
        {
            // Every new camera becomes main here, whereas Unity's Camera.main finds an enabled
            // camera tagged MainCamera.
            main = this;
        }
    }

    public class CharacterController : Component
    {
        public float radius;
        public float height;

        public void Move(Vector3 motion)
        {
            // Moves with no collision, unlike Unity's CharacterController, which stops at
            // colliders.
            transform.position += motion;
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs to the first yield now; Host.Frame resumes it once a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Host.coroutines.Add((this, routine));
            }
        }
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static float ambientIntensity;
        public static bool fog;
        public static Color ambientSkyColor;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60, whereas Unity measures each frame.
        /// </summary>
        public static float deltaTime = 1f / 60;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }

    public class HideInInspector : Attribute
    {
    }

    public class Header : Attribute
    {
        public Header(string header)
        {
        }
    }

    public enum KeyCode { Mouse0, Mouse1, F3, B, C, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }

    // Buttons, keys and mouse buttons are held by name ("Jump", "F3", "Mouse0"); Down and Up compare
    // with the frame before.
    public static class Input
    {
        public static HashSet<string> held = new HashSet<string>();
        public static HashSet<string> before = new HashSet<string>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => held.Contains(name) && !before.Contains(name);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetMouseButton(int button) => GetButton("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => GetButtonDown("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => !held.Contains("Mouse" + button) && before.Contains("Mouse" + button);
    }

    public static class JsonUtility
    {
        static JsonSerializerSettings overwrite = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        /// <summary>
        /// Newtonsoft writes public properties as well as fields, which Unity's JsonUtility leaves
        /// out.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, overwrite);
    }

    // The engine's player loop, which Unity itself runs.
    public static class Host
    {
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

        internal static void Add(MonoBehaviour m)
        {
            behaviours.Add(m);
            Call(m, "Awake");
        }

        internal static void Remove(MonoBehaviour m)
        {
            behaviours.Remove(m);
            coroutines.RemoveAll(c => c.owner == m);
            Call(m, "OnDestroy");
        }

        static void Call(MonoBehaviour m, string method)
        {
            m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(m, null);
        }

        // One frame: Start once, Update of active objects, then one step of each coroutine that was
        // running before this frame.
        public static void Frame()
        {
            var running = coroutines.ToArray();
            foreach (MonoBehaviour m in behaviours.ToArray())
            {
                if (m.gameObject.activeSelf && started.Add(m))
                {
                    Call(m, "Start");
                }
            }
            foreach (MonoBehaviour m in behaviours.ToArray())
            {
                if (m.gameObject.activeSelf && behaviours.Contains(m))
                {
                    Call(m, "Update");
                }
            }
            foreach (var c in running)
            {
                if (coroutines.Contains(c) && !c.routine.MoveNext())
                {
                    coroutines.Remove(c);
                }
            }
            Input.before = new HashSet<string>(Input.held);
        }

        // Empties the scene, so a test can build a fresh one.
        public static void Clear()
        {
            behaviours.Clear();
            started.Clear();
            coroutines.Clear();
            Input.held.Clear();
            Input.before.Clear();
            Input.axes.Clear();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerDrag;
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
