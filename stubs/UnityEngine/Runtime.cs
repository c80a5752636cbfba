// A stand-in for the Unity engine, not Unity itself: camera, screen, input, time, saved preferences and resources.
// It renders nothing: meshes and sprites are only kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        // The camera of the scene tagged "MainCamera".
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
    }

    public static class Screen
    {
        public static int width => 1080;
    }

    public static class Application
    {
        // The host listens here to stop.
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Escape = 27 }

    public struct Touch { }

    public static class Input
    {
        // Set by the host for one frame.
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static KeyCode keyDown;
        public static Touch[] touches => new Touch[0];
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    // Kept as key=value lines in a text file, which Save writes and the next start reads.
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, int> prefs;
        // The host and the tests may point it at another file; it is read at the next use.
        public static string path
        {
            get => file;
            set { file = value; prefs = null; }
        }
        static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => Prefs.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
    }

    public class TextAsset : Object
    {
        public string text;
    }

    // Resources/name.txt beside the build's output.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } as T : null;
        }
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices, normals;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
