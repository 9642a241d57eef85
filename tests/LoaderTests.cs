/*
 * Drives the shared Loader.Instance through the same calls the game script makes and checks what
 * reaches each callback and what getBoundle keeps afterwards. Downloads come from temp-file URLs,
 * and local bundles come from files under Resources/ in the working directory. Each test uses its
 * own bundle names.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// one test a job of Loader, called as a game script calls it
/// </summary>
public class LoaderTests
{
    /// <summary>
    /// Writes the text to a new temp file and returns its file URL, which WebClient in WWW
    /// downloads like a web address.
    /// </summary>
    static string url(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return new Uri(path).AbsoluteUri;
    }

    [Fact]
    public void instanceIsOneStartedLoader()
    {
        Assert.Same(Loader.Instance, Loader.Instance);
        // MonoBehaviour.name reads the name of the GameObject the loader sits on.
        Assert.Equal("Loader", Loader.Instance.name);
    }

    [Fact]
    public void loadTxtHandsOnTheText()
    {
        object got = null;
        Loader.Instance.loadTxt(url("héllo"), s => got = s[0]);
        Assert.Equal("héllo", got);
        // A null callback must not throw.
        Loader.Instance.loadTxt(url("x"), null);
    }

    [Fact]
    public void loadDllFindsTheType()
    {
        string dll = new Uri(typeof(WWW).Assembly.Location).AbsoluteUri;
        object got = null;
        Loader.Instance.loadDll(dll, "UnityEngine.WWW", s => got = s[0]);
        Assert.Equal("UnityEngine.WWW", ((Type)got).FullName);
        // An unknown type still calls back, with null in s[0]; a skipped callback would leave the
        // earlier Type in got.
        Loader.Instance.loadDll(dll, "UnityEngine.None", s => got = s[0]);
        Assert.Null(got);
    }

    [Fact]
    public void loadLocalAssetbundlFileKeepsTheBundle()
    {
        Directory.CreateDirectory("Resources/bundles");
        File.WriteAllText("Resources/bundles/local.bytes", "data");
        // A zero-length file makes CreateFromMemoryImmediate return null.
        File.WriteAllText("Resources/bundles/empty.bytes", "");
        object[] got = null;
        Loader.Instance.loadLocalAssetbundlFile("bundles/local", "local", s => got = s);
        AssetBundle bundle = Loader.Instance.getBoundle("local");
        Assert.NotNull(bundle);
        Assert.Equal(new object[] { bundle, "local" }, got);
        // The second load under "local" must hand back the kept bundle.
        Loader.Instance.loadLocalAssetbundlFile("bundles/local", "local", s => got = s);
        Assert.Same(bundle, got[0]);
        // Cleared so the next check proves the callback never ran.
        got = null;
        Loader.Instance.loadLocalAssetbundlFile("bundles/empty", "empty", s => got = s);
        Assert.Null(got);
        Assert.Null(Loader.Instance.getBoundle("empty"));
    }

    [Fact]
    public void loadAssetbundleKeepsTheBundle()
    {
        object[] got = null;
        Loader.Instance.loadAssetbundle(url("data"), "remote", 1, s => got = s);
        AssetBundle bundle = Loader.Instance.getBoundle("remote");
        Assert.Equal(new object[] { bundle, "remote" }, got);
        // A new URL and version under a kept name still return the first bundle.
        Loader.Instance.loadAssetbundle(url("other"), "remote", 2, s => got = s);
        Assert.Same(bundle, got[0]);
    }

    [Fact]
    public void getBoundleAnswersNullForAnUnknownName()
    {
        Assert.Null(Loader.Instance.getBoundle("never"));
    }

    [Fact]
    public void removeForgetsOneBundle()
    {
        Loader.Instance.loadAssetbundle(url("a"), "a", 1, null);
        Loader.Instance.loadAssetbundle(url("b"), "b", 1, null);
        AssetBundle a = Loader.Instance.getBoundle("a");
        Assert.True(Loader.Instance.remove("a"));
        Assert.Null(Loader.Instance.getBoundle("a"));
        // Unload in UnityEngine sets bytes to null, so this shows remove unloaded the bundle.
        Assert.Null(a.bytes);
        Assert.NotNull(Loader.Instance.getBoundle("b"));
        // An unknown name still returns true.
        Assert.True(Loader.Instance.remove("never"));
    }
}
