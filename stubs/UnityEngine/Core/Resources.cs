// Stands in for UnityEngine.Resources and TextAsset: reads files shipped in the "Resources" folder next to the program.
using System;
using System.IO;
using System.Text;
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }
    public static class Resources
    {
        static readonly string[] textExts = { ".txt", ".xml", ".json", ".csv", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            // Only text assets load here: a type that a TextAsset can't be assigned to gives null,
            // while Unity loads every kind of asset kept under Resources.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in textExts)
            {
                var f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}
