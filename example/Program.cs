using System;

/// <summary>
/// plays a game script: args are text url, dll url, type name, bundle url, resources path
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        Loader loader = Loader.Instance;
        loader.loadTxt(args[0], s => Console.WriteLine(s[0]));
        loader.loadDll(args[1], args[2], s => Console.WriteLine(s[0] == null ? "no type " + args[2] : ((Type)s[0]).FullName));
        loader.loadAssetbundle(args[3], args[3], 1, s => Console.WriteLine(s[0] + ", " + s[1]));
        loader.loadLocalAssetbundlFile(args[4], args[4], s => Console.WriteLine(s[0] + ", " + s[1]));
        loader.remove(args[3]);
        loader.remove(args[4]);
        Console.WriteLine("after remove: " + (loader.getBoundle(args[3]) ?? (object)"null") + ", " + (loader.getBoundle(args[4]) ?? (object)"null"));
    }
}
