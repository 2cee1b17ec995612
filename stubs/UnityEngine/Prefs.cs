// Stand-in for the Unity engine: part of the plain stand-in that lets the game's scripts run
// without Unity; renders nothing. Saved settings (PlayerPrefs) and loading resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Kept in memory, read on first use from the file $PLAYERPREFS_FILE (else PlayerPrefs.txt in the
    // current directory) and written by Save: JSON, ints as numbers and strings as strings.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                    file = string.IsNullOrEmpty(file) ? "PlayerPrefs.txt" : file;
                    values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                        {
                            values[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            File.WriteAllText(file, JsonSerializer.Serialize(Values, options));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public byte[] bytes { get; }

        // UTF-8, without a byte order mark.
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        // Host-facing (not Unity): the folder text assets are read from, relative to the current
        // directory.
        public static string Root = "Assets/Resources";

        // Host-facing (not Unity): the prefab becomes an asset under that path. It leaves the scene,
        // is never woken, and is made active so that its copies are.
        public static void Register(string path, GameObject prefab)
        {
            Engine.MakeAsset(prefab);
            prefab.active = true;
            prefabs[path] = prefab;
        }

        // A registered prefab, else <Root>/<path>.bytes, .txt or .json as a TextAsset, else null.
        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab))
            {
                return prefab;
            }
            foreach (string ext in new[] { "bytes", "txt", "json" })
            {
                string file = Path.Combine(Root, path + "." + ext);
                if (File.Exists(file))
                {
                    return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                }
            }
            return null;
        }
    }
}
