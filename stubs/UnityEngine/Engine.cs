// A plain stand-in for the Unity engine's frame loop: it runs the scene's scripts and records what would
// reach the screen, the speakers and the system, so that the start can print it.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static int frameCount;
        public static List<string> labels = new List<string>();
        public static List<string> played = new List<string>();
        public static bool quit;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();

        /// <summary>Empties the scene and everything recorded, for a new scene.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            labels.Clear();
            played.Clear();
            quit = false;
            frameCount = 0;
            Input.axes.Clear();
            Input.keysDown.Clear();
            Screen.lockCursor = false;
            RenderSettings.ambientLight = new Color(0, 0, 0, 1);
        }

        /// <summary>
        /// One frame in Unity's order: Start on each new behaviour, then FixedUpdate (one physics step),
        /// Update, the render pass and OnGUI.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in all) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in all) Send(b, "Update");
            Transform camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
            foreach (GameObject obj in objects)
            {
                if (obj.GetComponent<Renderer>() != null && Renders(camera, obj.transform.position))
                {
                    foreach (Component c in obj.components)
                    {
                        if (c is MonoBehaviour b) Send(b, "OnWillRenderObject");
                    }
                }
            }
            labels.Clear();
            foreach (MonoBehaviour b in all) Send(b, "OnGUI");
        }

        /// <summary>
        /// The camera renders what lies within 15 units of it and 45 degrees either side of where it
        /// faces, on the ground plane; nothing is hidden behind anything else.
        /// </summary>
        static bool Renders(Transform camera, Vector3 point)
        {
            Vector3 to = point - camera.position;
            Vector3 forward = camera.forward;
            float distance = (float)System.Math.Sqrt(to.x * to.x + to.z * to.z);
            return distance <= 15 && to.x * forward.x + to.z * forward.z >= distance * System.Math.Cos(System.Math.PI / 4);
        }

        /// <summary>Calls the behaviour's method of that name, private or not, as Unity sends a message.</summary>
        static void Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[key] = method;
            }
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
