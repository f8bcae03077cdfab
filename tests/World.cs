// Test input: a temporary folder of stand-in bundles with their list written by
// Updater.SaveUpdateList, and the scene that the host makes over it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Hashing;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class World : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("world").FullName;
    public readonly Dictionary<string, Updater.ABUnit> List = new Dictionary<string, Updater.ABUnit>();
    public Global Global;
    public readonly StringWriter Log = new StringWriter();
    private readonly TextWriter mConsole = Console.Out;

    public World()
    {
        Caching.CleanCache();
        Caching.enabled = true;
        Console.SetOut(Log);
    }

    public string Uri
    {
        get { return new Uri(Dir + "/").AbsoluteUri; }
    }

    /// <summary>
    /// Writes a bundle of "name", "content" pairs and lists its assets; crc 0 skips the check.
    /// </summary>
    public string Bundle(string bundle, int ver, bool crc, params string[] assets)
    {
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < assets.Length; i += 2)
            text.Append("#asset ").Append(assets[i]).Append('\n').Append(assets[i + 1]).Append('\n');
        string file = Path.Combine(Dir, bundle + "_drd.unity3d");
        File.WriteAllText(file, text.ToString());
        uint crc32 = crc ? Crc32.HashToUInt32(File.ReadAllBytes(file)) : 0;
        for (int i = 0; i < assets.Length; i += 2)
            List[assets[i]] = new Updater.ABUnit { file = assets[i], bundle = bundle, ver = ver, crc32_drd = crc32, md5 = "0123456789abcdef0123456789abcdef" };
        return file;
    }

    public byte[] SaveList()
    {
        int max;
        string file = Path.Combine(Dir, "ABListRuntime.txt");
        Updater.SaveUpdateList(List, file, out max);
        return File.ReadAllBytes(file + ".fcgz");
    }

    /// <summary>
    /// The host's scene over this folder, run until main.lua has run.
    /// </summary>
    public Global Start(string mainLua)
    {
        Bundle("main", 1, false, "main.lua", mainLua);
        SaveList();
        Global = Host.MakeScene(Uri, Uri);
        Run(() => Global.AssetBundleMgr != null && Global.AssetBundleMgr.GetObj<TextAsset>("main.lua") != null);
        return Global;
    }

    public static bool Run(Func<bool> until, int frames = 100)
    {
        return PlayerLoop.RunUntil(until, frames);
    }

    /// <summary>
    /// Runs Lua in the one state; a Lua error fails the test with its message.
    /// </summary>
    public static void Lua(string chunk)
    {
        LuaRunner.Lua.DoString(chunk, "test");
    }

    public void Dispose()
    {
        Console.SetOut(mConsole);
        if (Global)
            UnityEngine.Object.Destroy(Global.transform.parent.gameObject);
        Directory.Delete(Dir, true);
    }
}
