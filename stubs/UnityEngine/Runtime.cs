// Stand-in for the rest of the game engine that the game's scripts call: camera, screen, time,
// mouse input, log, application, audio, animator, renderers, materials, saved preferences and
// the inspector attributes. Nothing is drawn or heard: what would play is written to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public DepthTextureMode depthTextureMode;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main { get { return Engine.All<Camera>().Find(c => c.enabled); } }

        /// <summary>For an orthographic camera: viewport (0..1 across and up the screen, z the
        /// distance ahead) to world, through the camera's position and rotation.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            float aspect = (float)Screen.width / Screen.height;
            Quaternion rotation = transform.rotation;
            return transform.position
                + rotation * Vector3.right * ((viewport.x - 0.5f) * 2 * orthographicSize * aspect)
                + rotation * Vector3.up * ((viewport.y - 0.5f) * 2 * orthographicSize)
                + rotation * Vector3.forward * viewport.z;
        }
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    /// <summary>The mouse, as a device would report it: SetMouse holds until changed.</summary>
    public static class Input
    {
        private static Vector3 position;
        private static bool held, heldLastFrame;

        public static Vector3 mousePosition { get { return position; } }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !heldLastFrame; }

        /// <summary>Puts the mouse at a position in pixels, the left button held or not.</summary>
        public static void SetMouse(Vector2 pixels, bool leftButtonHeld)
        {
            position = pixels;
            held = leftButtonHeld;
        }

        internal static void EndFrame() { heldLastFrame = held; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>A device, not the editor; the device has no advertising id.</summary>
    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static bool isEditor { get { return false; } }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) { return false; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (enabled && !AudioListener.pause)
            {
                Console.WriteLine("sound: " + clip.name + " at " + volumeScale);
            }
        }
    }

    /// <summary>Keeps the triggers set; there is no animation to play them.</summary>
    public class Animator : Behaviour
    {
        private HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string trigger) { triggers.Add(trigger); }
        public void ResetTrigger(string trigger) { triggers.Remove(trigger); }
    }

    public class TrailRenderer : Component
    {
        public bool enabled = true;

        public void Clear() { }
    }

    public class MeshRenderer : Component
    {
        private Material ownMaterial;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material { get { return ownMaterial ?? (ownMaterial = new Material()); } }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colours = new Dictionary<string, Color>();

        public void SetColor(string property, Color colour) { colours[property] = colour; }

        public Color GetColor(string property)
        {
            Color colour;
            colours.TryGetValue(property, out colour);
            return colour;
        }
    }

    /// <summary>Saved preferences, kept in memory.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    /// <summary>The download type that LoadItem names; nothing downloads here.</summary>
    public class WWW
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
