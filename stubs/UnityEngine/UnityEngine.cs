// A plain stand-in for the Unity engine's classes: only the members that the game's scripts and the
// start call, behaving as Unity's documentation says. Turns are about the vertical axis only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour b) Engine.behaviours.Add(b);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Here a tag that no object carries, or that was never defined, gives null. Unity
            // throws for a tag that is not defined in its tag manager.
            return Engine.objects.Find(o => o.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(o => o.tag == tag).ToArray();
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Light light { get { return GetComponent<Light>(); } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        Transform parentTransform;
        List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        float localYaw;

        /// <summary>Setting the parent keeps the world position and turn, as in Unity.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                float worldYaw = Yaw;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
                localYaw = worldYaw - ParentYaw;
            }
        }

        float ParentYaw { get { return parentTransform == null ? 0 : parentTransform.Yaw; } }
        float Yaw { get { return ParentYaw + localYaw; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Turn(localPosition, ParentYaw); }
            set { localPosition = parentTransform == null ? value : Turn(value - parentTransform.position, -ParentYaw); }
        }

        public Vector3 forward { get { return Turn(new Vector3(0, 0, 1), Yaw); } }

        public Transform Find(string name)
        {
            return children.Find(c => c.gameObject.name == name);
        }

        /// <summary>
        /// Only the y angle is used here; Unity's Transform.Rotate also turns about x and z.
        /// </summary>
        public void Rotate(Vector3 eulerAngles)
        {
            localYaw += eulerAngles.y;
        }

        /// <summary>
        /// Only the heading toward the target is set here; Unity's LookAt also tilts the forward
        /// axis up or down toward it.
        /// </summary>
        public void LookAt(Vector3 target)
        {
            Vector3 to = target - position;
            localYaw = (float)(System.Math.Atan2(to.x, to.z) * 180 / System.Math.PI) - ParentYaw;
        }

        /// <summary>Turns a vector by degrees about the vertical axis, clockwise seen from above.</summary>
        static Vector3 Turn(Vector3 v, float degrees)
        {
            double r = degrees * System.Math.PI / 180;
            return new Vector3((float)(v.x * System.Math.Cos(r) + v.z * System.Math.Sin(r)), v.y, (float)(v.z * System.Math.Cos(r) - v.x * System.Math.Sin(r)));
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

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Material
    {
        public string name;
        public Color color;
    }

    public class AudioClip
    {
        public string name;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Light : Component
    {
        float brightness = 1;
        public float intensity { get { return brightness; } set { brightness = System.Math.Clamp(value, 0, 8); } }
    }

    public class AudioSource : Component
    {
        float level = 1;
        public AudioClip clip;
        public float volume { get { return level; } set { level = System.Math.Clamp(value, 0, 1); } }

        public void Play()
        {
            // Nothing is played here: the clip's name is only recorded in Engine.played.
            Engine.played.Add(clip.name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // The position is ignored here and only the name is recorded; Unity plays the clip
            // from a temporary object at that point.
            Engine.played.Add(clip.name);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed here; in Unity, Screen.width and Screen.height give the current
        /// window's size.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
        public static bool lockCursor;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
            Engine.labels.Add(text);
        }
    }

    /// <summary>The start sets the axes and keys that are held in a frame.</summary>
    public static class Input
    {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static HashSet<string> keysDown = new HashSet<string>();

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static bool GetKeyDown(string name)
        {
            return keysDown.Contains(name);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public static class Random
    {
        static int seedValue = System.Environment.TickCount;
        static System.Random generator = new System.Random(seedValue);

        public static int seed
        {
            get { return seedValue; }
            set { seedValue = value; generator = new System.Random(value); }
        }

        /// <summary>A whole number from min up to, not including, max.</summary>
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        /// <summary>A number from 0 to 1.</summary>
        public static float value { get { return (float)generator.NextDouble(); } }
    }
}
