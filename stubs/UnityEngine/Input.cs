// Stand-in for the Unity engine: part of the plain stand-in that lets the game's scripts run
// without Unity; renders nothing. Input fed by the host, game time, the application, the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The pointer is mouse button 0. SetMouse and SetKeyUp are for the host (not Unity): they set
    // the state for the next frame; down, up and released keys last one frame, held stays.
    public static class Input
    {
        static bool down;
        static bool held;
        static bool up;
        static readonly HashSet<string> keysUp = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static bool GetKeyUp(string name) => keysUp.Contains(name);

        public static void SetMouse(bool down, bool held, bool up)
        {
            Input.down = down;
            Input.held = held;
            Input.up = up;
        }

        public static void SetKeyUp(string name) => keysUp.Add(name);

        internal static void EndFrame()
        {
            down = false;
            up = false;
            keysUp.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60f;
        public static float time => (float)Engine.now;
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Japanese = 22,
        Korean = 23,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        // Host-facing (not Unity): the level LoadLevelAsync asked for; the host reads and clears it.
        public static string requestedLevel;

        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void LoadLevelAsync(string name) => requestedLevel = name;
    }

    public static class Handheld
    {
        public static void StartActivityIndicator() => Console.WriteLine("activity indicator: on");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + Text(message));

        public static void LogWarning(object message) => Console.WriteLine("warning: " + Text(message));

        public static void LogError(object message) => Console.WriteLine("error: " + Text(message));

        public static void LogException(Exception exception)
        {
            Console.WriteLine("exception: " + exception.GetType().Name + ": " + exception.Message);
            string stack = exception.StackTrace;
            if (!string.IsNullOrEmpty(stack))
            {
                Console.WriteLine("  " + stack.Split('\n')[0].Trim());
            }
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
