// Stand-in for the Unity engine (not the engine itself): time, screen, touches, randomness, resources,
// saved preferences and the device's services. What a phone would show or do is printed as a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 1f / 60;
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum TouchPhase { Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    // The start program puts the finger's touches here for the frame.
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // The upper bound is left out, unless it is not above the lower one.
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    // Holds what the start program registers, by path and in that order.
    public static class Resources
    {
        private static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

        // A prefab leaves the scene: it is only cloned.
        public static void Add(string path, Object asset)
        {
            assets.Add((path, asset));
            if (asset is GameObject prefab) Engine.roots.Remove(prefab);
        }

        public static Object Load(string path, Type type) => assets.FirstOrDefault(a => a.path == path && type.IsInstanceOfType(a.asset)).asset;
        public static T[] LoadAll<T>(string path) => assets.Where(a => a.path.StartsWith(path + "/")).Select(a => a.asset).OfType<T>().ToArray();
    }

    // Ints kept in a file under the data folder, written on Save() and on quit.
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, int> Ints => ints ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Ints.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => Ints[key] = value;
        public static bool HasKey(string key) => Ints.ContainsKey(key);
        public static void Save() => File.WriteAllLines(FilePath, Ints.Select(p => p.Key + "=" + p.Value));
    }

    public static class Application
    {
        public static string persistentDataPath;
        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("(vibrate)");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    // The platform's leaderboard: keeps the reported scores and lists them.
    public static class Social
    {
        private static readonly List<string> scores = new List<string>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores.Add(board + ": " + score);
            Console.WriteLine("score reported to " + board + ": " + score);
            callback(true);
        }

        public static void ShowLeaderboardUI() => Console.WriteLine("leaderboard: " + (scores.Count > 0 ? string.Join(", ", scores) : "no scores"));
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class DynamicGI
    {
        public static bool isConverged => true;

        public static void UpdateEnvironment()
        {
        }
    }
}
