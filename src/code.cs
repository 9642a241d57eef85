/*
 * Provides a lazily created singleton MonoBehaviour and a Loader built on it that fetches text,
 * assemblies and asset bundles through WWW coroutines or Resources. Loader caches bundles by
 * source name in a Map and returns results through CallFun callbacks, whose argument order is set
 * per loader. Cached bundles are served synchronously, while downloads call back in a later frame.
 * Map keeps keys and values in two parallel lists, matched by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Reflection;

public class Singleton<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// One static field per closed generic type T. It is filled on the first Instance access.
    /// </summary>
    protected static T m_instance;

    public string localName {
        set { name = value; }
    }

    public static T Instance {
        get {
            // Unity's overloaded == also treats a destroyed component as null, so a destroyed
            // instance is replaced by a new GameObject.
            if (m_instance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "Singleton"; 
                // AddComponent runs Awake at once but Start only later, so Loader's name and map
                // are not set when Instance first returns.
                m_instance = obj.AddComponent<T>();//add myselft to GameObject.
            }

            return m_instance;
        }
    }
}
/// <summary>
/// assetbundle manager class
/// </summary>
public class Loader : Singleton<Loader> {

    /// <summary>
    /// Bundle cache keyed by source name. It is created in Start or lazily by getBoundle, whichever
    /// runs first.
    /// </summary>
    private  Map map;

    void Start()
    {
        localName = "Loader";
        if (map == null) map = Map.create();
    }

    /// <summary>
    /// load a text
    /// </summary>
    public void loadTxt(string path,CallFun complete)
    {
        StartCoroutine(loaderTxtComplete(path,complete));
    }

    IEnumerator loaderTxtComplete(string path,CallFun complete)
    {
        // The text is read only after the yield completes the request. The callback gets it as
        // senders[0].
        WWW w = new WWW(path);
        yield return w;

        string text = w.text;
        w = null;

        if(complete!=null)
        {
            complete(text);
        }
    }

    /// <summary>
    /// loaderDll
    /// </summary>
    public void loadDll(string dllPath, string scriptName, CallFun complete)
    {

        StartCoroutine(loadDllComplete(dllPath,scriptName,complete));
    }

    IEnumerator loadDllComplete(string dllPath, string scriptName, CallFun complete)
    {
        WWW dllWWW = new WWW(dllPath);  //加载dll
        yield return dllWWW;

        // The assembly is built from the raw downloaded bytes. GetType needs the
        // namespace-qualified name and gives null if it is absent, and that null is still passed
        // to complete.
        Assembly assembly = System.Reflection.Assembly.Load(dllWWW.bytes);
        Type type = assembly.GetType(scriptName);
        if(complete!=null)
        {
           complete(type);
        }
    }

    public void loadLocalAssetbundlFile(string path,string sourceName,CallFun complete)
    {
        // On a cache hit the callback runs synchronously, before this method returns.
        AssetBundle bundle = getBoundle(sourceName);

        if(bundle == null)
        {
            // Expects a TextAsset at path whose bytes are a bundle. If creation yields null,
            // nothing is cached and complete is not called.
            TextAsset bundleFile =(TextAsset)Resources.Load(path);
            bundle = AssetBundle.CreateFromMemoryImmediate(bundleFile.bytes);

            if(bundle!=null)
            {
                map.add(sourceName, bundle);
                if (complete != null)
                    complete(bundle, sourceName);
            }
        }
        else
        {
            if(complete!=null)
                complete(bundle,sourceName);
        }
    }
    /// <summary>
    /// asset
    /// </summary>
    public void loadAssetbundle(string path,string sourceName,int version,CallFun complete)
    {
        AssetBundle bundle = getBoundle(sourceName);

        if (bundle == null)
        {
            // On a cache miss the callback fires after the download, in a later frame.
            StartCoroutine(loaderAssetBundleComplete(path,sourceName,version,complete));  
        }
        else
        {
            if (complete != null)
                complete(bundle, sourceName);
        }


    }


    IEnumerator loaderAssetBundleComplete(string path, string sourceName, int version, CallFun complete)
    {
        // A cached copy with the same version number is reused, and a different number forces a
        // download.
        WWW www = WWW.LoadFromCacheOrDownload(path,version);
        yield return www;
        AssetBundle bundle = www.assetBundle;
        // If no bundle comes back, whatever is already cached under the name is passed instead,
        // which may be null, so callers must handle a null bundle.
        if (bundle != null)
            map.add(sourceName, bundle);
        else
            bundle = getBoundle(sourceName);

        if(complete!=null )
        {
            complete(bundle,sourceName);
        }
    }

    public AssetBundle getBoundle(string sourceName)
    {
        // This also creates the map when loadAssetbundle is called before Start has run, so the
        // coroutine's map.add has a map to use.
        if (map == null) map = Map.create();
        int length = map.getKeys.Count;
        List<string> names = map.getKeys;

        // Linear scan over the keys. Index i is valid for getValues because Map adds and removes
        // in both lists together.
        for(int i = 0 ;i<length;i++)
        {
            if(names[i] == sourceName)
            {
                return map.getValues[i] as AssetBundle;
            }
        }

        return null;
    }

    public bool remove(string sourceName)
    {
        AssetBundle bundle = getBoundle(sourceName);
        if (bundle != null)
        {
            // Unload(true) also destroys objects already loaded from the bundle. The key is
            // removed from the map even if no bundle was found.
            bundle.Unload(true);
        }

        bundle = null;

        map.remove(sourceName);
        return true;
    }
}

/// <summary>
/// coll-back function 
/// </summary>
public delegate void CallFun(params object[] senders);
/// <summary>
/// A simple Map class that is implemented by the array
/// </summary>
class Map
{
    /// <summary>
    /// create a map
    /// </summary>
    public static Map create()
    {
        Map map = new Map();

        if (map != null) return map;
        else
        {
            map = null;
            return null;
        }
    }
    /// <summary>
    /// get the counts of the map
    /// </summary>
    public int Count
    {
        get
        {
            return values.Count;
        }
    }
    /// <summary>
    /// add a key-object
    /// </summary>
    public void add(string key, object obj)
    {
        //repeate removed
        if (hasMap(key))
        {
            // Removing first keeps one entry per key, and the replaced key moves to the end: keys
            // [a,b] plus add(a) become [b,a].
            remove(key);
        }
        keys.Add(key); values.Add(obj);
    }
    /// <summary>
    /// confirm an key exist
    /// </summary>
    /// <returns>true or false</returns>
    public bool hasMap(string key)
    {
        return keys.IndexOf(key) >= 0 ? true : false;
    }
    /// <summary>
    /// confirm a value exist
    /// </summary>
    /// <returns>true or false</returns>
    public bool hasValueMap(object key)
    {
        return values.IndexOf(key) >= 0 ? true : false;
    }
    /// <summary>
    /// removeItem by key
    /// </summary>
    public bool remove(string key)
    {
        bool isRemove = false;
        // Stops at the first match. add guarantees that there is at most one.
        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i] == key)
            {
                keys.RemoveAt(i); values.RemoveAt(i);
                isRemove = true; break;
            }
        }
        return isRemove;
    }
    public bool removeAt(int index)
    {
        keys.RemoveAt(index); values.RemoveAt(index);
        return true;
    }
    public void removeAll()
    {
        while (keys.Count > 0)
        {
            keys.RemoveAt(0);
            values.RemoveAt(0);
        }
    }
    public object getItem(string key)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i] == key) return values[i];
        }
        return null;
    }
    public object getItem(int index)
    {
        return values[index];
    }
    public void dispose()
    {
        // After dispose both lists are null, so any later call on this map throws a
        // NullReferenceException.
        removeAll(); keys = null; values = null;
    }

    public List<object> getValues
    {
        get
        {
            // Returns the live list, not a copy, so changes made through it change the map.
            return values;
        }
    }

    public List<string> getKeys
    {
        get
        {
            return keys;
        }
    }

    List<string> keys = new List<string>();
    List<object> values = new List<object>();

}
