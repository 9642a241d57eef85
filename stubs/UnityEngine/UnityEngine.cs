// A stand-in for the Unity engine, not the engine: only what src/code.cs calls.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// creates T on this object and sends it Start, as the engine does before the first frame
        /// </summary>
        public T AddComponent<T>() where T : MonoBehaviour
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            MethodInfo start = typeof(T).GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (start != null) start.Invoke(component, null);
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        internal GameObject gameObject;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        /// <summary>
        /// runs the coroutine to its end
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext()) { }
        }
    }

    public class WWW
    {
        public byte[] bytes;

        public WWW(string url)
        {
            bytes = new WebClient().DownloadData(url);
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get { return AssetBundle.CreateFromMemoryImmediate(bytes); }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }
    }

    public class AssetBundle
    {
        public byte[] bytes;

        /// <summary>
        /// a bundle over the bytes, null where they hold nothing
        /// </summary>
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            return binary.Length == 0 ? null : new AssetBundle { bytes = binary };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            bytes = null;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public static class Resources
    {
        /// <summary>
        /// the file under Resources/ whose path without extension is path, or null
        /// </summary>
        public static Object Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine("Resources", path));
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                    return new TextAsset { bytes = File.ReadAllBytes(file) };
            }
            return null;
        }
    }
}
