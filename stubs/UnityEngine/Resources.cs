// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: Resources and JsonUtility. Text assets
// are the JSON files under Resources/ in the output folder; a prefab is built from the layout file
// Resources/Prefabs.txt, one line an object: "<path>: Component, Component [inactive]".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        private static readonly string s_folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        private static Dictionary<string, string[]> s_layout;

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                return Layout().ContainsKey(path) ? new GameObject(path, path) as T : null;
            }
            // Only a .json file is looked for here, whereas Unity's Resources.Load<TextAsset> also
            // finds .txt, .bytes, .xml and other text asset files.
            string file = Path.Combine(s_folder, path + ".json");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = path } as T : null;
        }

        private static Dictionary<string, string[]> Layout()
        {
            return s_layout ??= File.ReadAllLines(Path.Combine(s_folder, "Prefabs.txt"))
                .Where(line => line.Contains(':'))
                .ToDictionary(line => line.Split(':')[0].Trim(), line => line.Split(':')[1].Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Builds the prefab's objects and components while inactive, fills every serialized reference left
        /// empty (with the child of that name, else a blank object of its type; arrays empty), then
        /// activates it, so Awake and OnEnable run as after a Unity Instantiate.
        /// </summary>
        internal static GameObject Build(string path, Transform parent)
        {
            Dictionary<GameObject, bool> active = new Dictionary<GameObject, bool>();
            GameObject root = Create(path, parent, active);
            Queue<Component> pending = new Queue<Component>(active.Keys.SelectMany(o => o.m_components));
            while (pending.Count > 0)
            {
                Component component = pending.Dequeue();
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsDefined(typeof(SerializeField)))
                        {
                            continue;
                        }
                        if (field.FieldType.IsArray)
                        {
                            field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                        }
                        else if (typeof(Object).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                        {
                            Transform holder = component.transform.m_children.FirstOrDefault(c => c.gameObject.name == field.Name);
                            if (holder == null)
                            {
                                holder = new GameObject(field.Name).transform;
                                holder.SetParent(component.transform);
                            }
                            Component value = holder.gameObject.GetComponent(field.FieldType);
                            if (value == null && field.FieldType != typeof(GameObject))
                            {
                                value = holder.gameObject.AddComponent(field.FieldType);
                                pending.Enqueue(value);
                            }
                            field.SetValue(component, field.FieldType == typeof(GameObject) ? holder.gameObject : value);
                        }
                    }
                }
            }
            foreach (KeyValuePair<GameObject, bool> obj in active.Where(o => o.Key != root))
            {
                obj.Key.SetActive(obj.Value);
            }
            root.SetActive(active[root]);
            return root;
        }

        private static GameObject Create(string path, Transform parent, Dictionary<GameObject, bool> active)
        {
            string[] spec = Layout()[path];
            GameObject obj = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            obj.SetActive(false);
            obj.transform.SetParent(parent);
            active[obj] = !spec.Contains("inactive");
            foreach (string component in spec.Where(s => s != "inactive"))
            {
                obj.AddComponent(typeof(Object).Assembly.GetTypes().First(t => t.Name == component && typeof(Component).IsAssignableFrom(t)));
            }
            foreach (string child in Layout().Keys.Where(k => k.StartsWith(path + "/") && k.IndexOf('/', path.Length + 1) < 0))
            {
                Create(child, obj.transform, active);
            }
            return obj;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            // System.Text.Json with IncludeFields fills public fields and public settable
            // properties only. Unity's JsonUtility also fills private [SerializeField] fields and
            // ignores properties.
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }
}
