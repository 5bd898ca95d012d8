// Stand-in for the Unity engine: UI, rendering and the camera. Materials, sprites and textures are
// named blank placeholders; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Texture : Object
    {
        public Texture(string name)
        {
            this.name = name;
        }
    }

    public sealed class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public sealed class Animator : Behaviour
    {
        internal string lastTrigger;

        public void SetTrigger(string name)
        {
            // Only the trigger name is stored and no state machine reacts, unlike Unity's
            // Animator, where a trigger drives the controller's transitions.
            lastTrigger = name;
        }
    }

    public sealed class ParticleSystem : Component
    {
        internal float playedAt = float.NegativeInfinity;

        public bool isPlaying
        {
            // The system counts as playing for one second of game time after Play, whatever its
            // duration or particles, unlike Unity, where isPlaying follows the system's own state.
            get { return Time.time - playedAt < 1f; }
        }

        public void Play()
        {
            playedAt = Time.time;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                        return c;
                return null;
            }
        }

        // A pinhole projection onto the screen, in pixels, with the depth in z.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float depth = Math.Abs(local.z) < 1e-5f ? 1e-5f : local.z;
            return new Vector3(Screen.width / 2f + local.x / depth * focal, Screen.height / 2f + local.y / depth * focal, local.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 pixels in this stub, unlike Unity, where Screen.width and
        /// Screen.height report the current display or window size.
        /// </summary>
        public const int width = 1080;
        public const int height = 1920;
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public sealed class GUIStyleState
    {
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // Keeps the labels of the last frame for the host's screen dump.
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.labels.Add(text);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public sealed class Text : Behaviour
    {
        public string text = "";
    }

    public sealed class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public sealed class RawImage : Behaviour
    {
        public Texture texture;
    }

    public sealed class InputField : Behaviour
    {
        string value = "";
        public UnityEngine.Events.UnityEvent<string> onValueChange = new UnityEngine.Events.UnityEvent<string>();

        // Setting the text fires the change listeners, as typing does.
        public string text
        {
            get { return value; }
            set
            {
                string next = value ?? "";
                if (next == this.value)
                    return;
                this.value = next;
                onValueChange.Invoke(next);
            }
        }
    }
}
