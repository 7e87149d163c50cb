// Stands in for Unity's Camera, AudioSource, Screen, Resolution, QualitySettings, Cursor, SystemInfo and IMGUI Event: values are kept, nothing is shown or heard.
using System;
namespace UnityEngine
{
    public class AudioSource : Behaviour { }

    // An orthographic camera: the screen's height spans twice orthographicSize world units around the camera's position.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
        }
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth * 0.5f) * UnitsPerPixel, c.y + (p.y - pixelHeight * 0.5f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth * 0.5f, (p.y - c.y) / UnitsPerPixel + pixelHeight * 0.5f, p.z - c.z);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    // One display, 1920x1080 unless a test lists other resolutions.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }
        public static Resolution[] resolutions { get; set; } = { currentResolution };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    // The event OnGUI handles: StubEngine.Step sends one key event per key pressed in the frame, then a plain one.
    public class Event
    {
        public static Event current { get; internal set; } = new Event();
        public bool isKey { get { return keyCode != KeyCode.None; } }
        public KeyCode keyCode { get; internal set; }
        public EventType type { get { return isKey ? EventType.KeyDown : EventType.Layout; } }
    }

    public enum EventType { Layout, KeyDown }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceUniqueIdentifier
        {
            get { uint h = 2166136261; foreach (char c in Environment.MachineName) h = (h ^ c) * 16777619; return h.ToString("x8"); }
        }
    }
}
