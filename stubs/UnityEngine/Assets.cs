// Stand-in for Unity's assets: TextAsset, Texture (a blank placeholder), AssetBundle and
// Resources, read from the stand-in formats. A bundle file is UTF-8 text in which a line
// "#asset NAME" opens each asset. A prefab is text, one line per object: its path from the root
// ("Main", "Main/title"), then its components' type names, each followed by its "field=value"
// settings ("Main/list UIGrid cellHeight=80"; a value may be "quoted"; a setting of an object
// field names the object's path).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        /// <summary>
        /// A writable field here, where Unity's TextAsset.text is a read-only property.
        /// </summary>
        public string text;
    }

    public class Texture : Object
    {
    }

    public class AssetBundleRequest
    {
        public Object asset;

        public bool isDone
        {
            // Always true, because LoadAsync below loads synchronously, whereas Unity's request
            // finishes over later frames.
            get { return true; }
        }
    }

    public class AssetBundle : Object
    {
        private Dictionary<string, string> mAssets;

        internal static AssetBundle Read(string text)
        {
            Dictionary<string, string> assets = new Dictionary<string, string>();
            string current = null;
            List<string> content = new List<string>();
            foreach (string line in text.Replace("\r", "").TrimEnd('\n').Split('\n'))
            {
                if (line.StartsWith("#asset "))
                {
                    if (current != null)
                        assets[current] = string.Join("\n", content);
                    current = line.Substring(7).Trim();
                    content.Clear();
                }
                else if (current != null)
                    content.Add(line);
            }
            if (current == null)
                return null;
            assets[current] = string.Join("\n", content);
            AssetBundle bundle = new AssetBundle();
            bundle.mAssets = assets;
            return bundle;
        }

        // The name of a component type that a prefab in the bundle uses and that does not exist.
        internal string MissingScript()
        {
            foreach (KeyValuePair<string, string> asset in mAssets)
                if (asset.Key.EndsWith(".prefab"))
                    foreach (string line in asset.Value.Split('\n'))
                        foreach (string word in AssetReader.Words(line))
                            if (!word.Contains("=") && !word.Contains("/") && word != AssetReader.Words(line)[0] && AssetReader.FindType(word) == null)
                                return word;
            return null;
        }

        public Object Load(string name, Type type)
        {
            string content;
            if (mAssets == null || !mAssets.TryGetValue(name, out content))
                return null;
            return AssetReader.Make(name, content, type);
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.asset = Load(name, type);
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // Only drops the asset texts and ignores the flag, so objects already loaded stay as
            // they are, whereas Unity with true destroys them.
            mAssets = null;
        }
    }

    public static class Resources
    {
        // Resources/<path>.* beside the built program.
        public static Object Load(string path)
        {
            string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, System.IO.Path.GetFileName(path) + ".*"))
                return AssetReader.Make(path, File.ReadAllText(file), AssetReader.TypeOf(file));
            return null;
        }

        // The editor's call: the path under the project folder, the current directory.
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            if (!File.Exists(assetPath))
                return null;
            if (type == typeof(Object))
                type = AssetReader.TypeOf(assetPath);
            return AssetReader.Make(assetPath, File.ReadAllText(assetPath), type);
        }
    }

    internal static class AssetReader
    {
        private static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        internal static Type TypeOf(string file)
        {
            string ext = System.IO.Path.GetExtension(file).ToLower();
            if (ext == ".prefab")
                return typeof(GameObject);
            if (ext == ".png" || ext == ".jpg")
                return typeof(Texture);
            return typeof(TextAsset);
        }

        internal static Object Make(string name, string content, Type type)
        {
            Object result;
            if (type == typeof(Object))
                type = TypeOf(name);
            if (type == typeof(GameObject))
                result = ReadPrefab(content);
            else if (type == typeof(Texture))
                result = new Texture();
            else if (type == typeof(TextAsset))
                result = new TextAsset { text = content };
            else
                return null;
            if (!(result is GameObject))
                result.name = System.IO.Path.GetFileNameWithoutExtension(name);
            return result;
        }

        internal static Type FindType(string name)
        {
            Type type;
            if (sTypes.TryGetValue(name, out type))
                return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in assembly.GetTypes())
                    if (t.Name == name && typeof(Component).IsAssignableFrom(t))
                        type = t;
            sTypes[name] = type;
            return type;
        }

        internal static List<string> Words(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false;
            foreach (char ch in line.Trim() + " ")
            {
                if (ch == '"')
                    quoted = !quoted;
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (word.Length > 0)
                        words.Add(word.ToString());
                    word.Length = 0;
                }
                else
                    word.Append(ch);
            }
            return words;
        }

        // Builds the prefab's objects as assets (not in the scene).
        internal static GameObject ReadPrefab(string text)
        {
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            List<KeyValuePair<Component, string>> settings = new List<KeyValuePair<Component, string>>();
            GameObject root = null;
            foreach (string line in text.Split('\n'))
            {
                List<string> words = Words(line);
                if (words.Count == 0 || words[0].StartsWith("//"))
                    continue;
                GameObject go = new GameObject(false);
                string path = words[0];
                int slash = path.LastIndexOf('/');
                go.name = path.Substring(slash + 1);
                if (slash < 0)
                    root = go;
                else
                    go.transform.parent = objects[path.Substring(0, slash)].transform;
                objects[path] = go;
                Component component = null;
                for (int i = 1; i < words.Count; i++)
                {
                    if (words[i].Contains("="))
                        settings.Add(new KeyValuePair<Component, string>(component ?? go.transform, words[i]));
                    else
                    {
                        Type type = FindType(words[i]);
                        if (type == null)
                            throw new Exception("The prefab references script " + words[i] + ", which does not exist.");
                        component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    }
                }
            }
            foreach (KeyValuePair<Component, string> setting in settings)
            {
                int eq = setting.Value.IndexOf('=');
                Set(setting.Key, setting.Value.Substring(0, eq), setting.Value.Substring(eq + 1), objects);
            }
            return root;
        }

        private static void Set(Component target, string member, string text, Dictionary<string, GameObject> objects)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type type = target.GetType();
            FieldInfo field = null;
            PropertyInfo property = null;
            for (Type t = type; t != null && field == null && property == null; t = t.BaseType)
            {
                field = t.GetField(member, flags | BindingFlags.DeclaredOnly);
                property = field == null ? t.GetProperty(member, flags | BindingFlags.DeclaredOnly) : null;
            }
            if (field == null && property == null)
                throw new Exception(type.Name + " has no field " + member);
            Type valueType = field != null ? field.FieldType : property.PropertyType;
            object value = Convert(text, valueType, objects);
            if (field != null)
                field.SetValue(target, value);
            else
                property.SetValue(target, value);
        }

        private static object Convert(string text, Type type, Dictionary<string, GameObject> objects)
        {
            float[] n = Array.ConvertAll(text.Split(','), s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f);
            if (type == typeof(GameObject))
                return objects[text];
            if (typeof(Component).IsAssignableFrom(type))
                return objects[text].GetComponent(type);
            if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()))
            {
                string[] paths = text.Split(',');
                Array array = Array.CreateInstance(type.GetElementType(), paths.Length);
                for (int i = 0; i < paths.Length; i++)
                    array.SetValue(objects[paths[i]].GetComponent(type.GetElementType()), i);
                return array;
            }
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Color))
                return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            if (type == typeof(Vector3))
                return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
            if (type == typeof(Vector2))
                return new Vector2(n[0], n[1]);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
