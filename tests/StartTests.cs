/*
 * Drives the host scene end to end: each test builds a World over a temporary folder of bundles,
 * starts the scene, pumps frames with World.Run until a condition holds, then checks
 * AssetBundleManager results, the captured console log, message box labels or form state. Lua
 * chunks run through World.Lua in the scene's single Lua state, so globals such as form and runs
 * set by main.lua can be read from there. Caching, EventManager listeners, FormManager and the
 * current directory are static and shared, and the assembly runs tests one at a time; World's
 * constructor resets Caching and its Dispose destroys the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XGame.UI;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Prefab text used as bundle content: each line gives an object path and then its components,
    /// so the tests can find Main, title and button by name.
    /// </summary>
    const string Form = "Main UIPanel Animation clips=open\nMain/title UILabel\nMain/button UIButton UISprite\n";

    /// <summary>
    /// Transform.Find returns null for a missing child, so a wrong path fails the test with a
    /// NullReferenceException rather than returning empty text.
    /// </summary>
    static string Label(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void ExampleRunsMainLuaAndHearsTheClick()
    {
        using (World w = new World())
        {
            // The asserts follow directly, so both log lines must already be written when
            // Host.Main returns.
            Host.Main();
            // Handing the scene to the World lets Dispose destroy it.
            w.Global = Global.Instance;
            Assert.Contains("title: Hello from main.lua", w.Log.ToString());
            Assert.Contains("event: Event.Main.Click id=7", w.Log.ToString());
        }
    }

    [Fact]
    public void BundlesAreDownloadedOnceAndKeptForLoads()
    {
        using (World w = new World())
        {
            w.Bundle("texts", 1, true, "a.txt", "A", "b.txt", "B");
            Global g = w.Start("");
            AssetBundleManager abm = g.AssetBundleMgr;
            // GetObj only reports assets that are already loaded, so it is null before the first
            // load.
            Assert.Null(abm.GetObj<TextAsset>("a.txt"));
            Assert.Equal("A", abm.LoadBundleBlocked<TextAsset>("a.txt").text);
            Assert.Equal("A", abm.GetObj<TextAsset>("a.txt").text);

            TextAsset heard = null;
            abm.LoadBundleAndCallbackWhenComplete<TextAsset>("b.txt", (obj, parm) => heard = obj, null);
            World.Run(() => heard != null);
            Assert.Equal("B", heard.text);
            // Splitting the log on the bundle URL leaves a piece ending in "Download OK:" once per
            // logged download of texts; a.txt and b.txt share that bundle, so exactly one such
            // piece proves the second load reused it.
            Assert.Single(w.Log.ToString().Split(w.Uri + "texts_drd.unity3d"), s => s.EndsWith("Download OK:"));

            abm.Unload();
            Assert.Null(abm.GetObj<TextAsset>("a.txt"));
            // After Unload the blocking load gives null and logs a complaint, while the coroutine
            // load below still succeeds within the frame limit.
            Assert.Null(abm.LoadBundleBlocked<TextAsset>("a.txt"));
            Assert.Contains("Cannot use LoadBundleBlocked", w.Log.ToString());
            g.StartCoroutine(abm.LoadBundle<TextAsset>("a.txt"));
            Assert.True(World.Run(() => abm.GetObj<TextAsset>("a.txt") != null));
        }
    }

    [Fact]
    public void AtMostTenBundlesAreKept()
    {
        using (World w = new World())
        {
            // Turns off the Caching that the World constructor enabled for this test.
            Caching.enabled = false;
            for (int i = 0; i < 11; i++)
                w.Bundle("b" + i, 1, false, "k" + i + ".bytes", "K" + i);
            Global g = w.Start("");
            for (int i = 0; i < 11; i++)
            {
                Coroutine load = g.StartCoroutine(g.AssetBundleMgr.LoadBundle<TextAsset>("k" + i + ".bytes", true));
                // Waiting for each download keeps the eleven loads in order, so k0 is the oldest
                // kept bundle.
                World.Run(() => g.AssetBundleMgr.DownloadOK);
            }
            // Eleven bundles were loaded: k0, the oldest, is no longer kept, while k1 is still
            // served.
            Assert.Null(g.AssetBundleMgr.LoadBundleBlocked<TextAsset>("k0.bytes"));
            Assert.Equal("K1", g.AssetBundleMgr.LoadBundleBlocked<TextAsset>("k1.bytes").text);
        }
    }

    [Fact]
    public void DebugModeLoadsFromTheProjectFolder()
    {
        // The current directory is process-wide, so it is saved here and restored in finally for
        // the other tests.
        string cwd = Directory.GetCurrentDirectory();
        using (World w = new World())
        {
            string rtd = Path.Combine(w.Dir, "Assets/Game/RTDResources");
            Directory.CreateDirectory(Path.Combine(rtd, "UI"));
            File.WriteAllText(Path.Combine(rtd, "UI/Box.prefab"), Form);
            File.WriteAllText(Path.Combine(rtd, "main.lua"), "box = AddForm('UI/Box.prefab') box:SetText('title', 'debug')");
            // The Assets tree was written under w.Dir, and no bundle list is saved, so debug mode
            // has only these files to load from.
            Directory.SetCurrentDirectory(w.Dir);
            try
            {
                w.Global = Host.MakeScene(w.Uri, w.Uri);
                // Set before any frame runs, so the loading done during World.Run already sees
                // debug mode.
                w.Global.DebugMode = true;
                World.Run(() => GameObject.Find("title") != null);
                Assert.Equal("debug", GameObject.Find("title").GetComponent<UILabel>().text);
                Assert.True(w.Global.AssetBundleMgr.IsExist("UI/Box.prefab"));
                Assert.False(w.Global.AssetBundleMgr.IsExist("UI/None.prefab"));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }

    [Fact]
    public void FailedLoadsShowTheMessageBoxAndReleaseTheMarkers()
    {
        using (World w = new World())
        {
            w.Bundle("ghost", 1, false, "g.bytes", "G");
            string file = w.Bundle("crc", 1, true, "c.bytes", "C");
            w.Bundle("bad", 1, false, "Bad.prefab", "Bad NoSuchScript");
            w.Bundle("ui_form", 1, false, "UI/Form.prefab", Form);
            Global g = w.Start("runs = (runs or 0) + 1 AddForm('UI/Form.prefab')");
            // Deleting ghost and appending to crc after its CRC was hashed give one missing
            // download and one CRC mismatch.
            File.Delete(Path.Combine(w.Dir, "ghost_drd.unity3d"));
            File.AppendAllText(file, "changed");
            AssetBundleManager abm = g.AssetBundleMgr;
            GameObject box;

            // none.bytes is in no bundle; the box is checked without running frames, so it appears
            // before the coroutine's first yield.
            g.StartCoroutine(abm.LoadBundle<TextAsset>("none.bytes"));
            box = GameObject.Find("MessageBox");
            Assert.Equal("File not found", Label(box, "Title"));
            Assert.Equal("The asset none.bytes is not in the asset list.", Label(box, "Text"));
            Assert.Contains("Error: File not found: The asset none.bytes", w.Log.ToString());
            Assert.Equal("Again", Label(box, "Button"));
            World.Lua("assert(runs == 1)");
            // Again restarts the scene: a new AssetBundleManager replaces abm and main.lua runs a
            // second time.
            box.transform.Find("Button").gameObject.SendMessage("OnClick");
            Assert.Null(GameObject.Find("MessageBox"));
            World.Run(() => abm != g.AssetBundleMgr && g.AssetBundleMgr.GetObj<TextAsset>("main.lua") != null);
            World.Lua("assert(runs == 2)");
            // main.lua added the form on both runs, yet exactly one FormManagerMember remains.
            Assert.Single(FormManager.Ins().gameObject.GetComponentsInChildren<FormManagerMember>());
            abm = g.AssetBundleMgr;

            foreach (string asset in new[] { "g.bytes", "c.bytes" })
            {
                g.StartCoroutine(abm.LoadBundle<TextAsset>(asset));
                World.Run(() => GameObject.Find("MessageBox") != null);
                box = GameObject.Find("MessageBox");
                Assert.Equal("Download failed", Label(box, "Title"));
                // For c.bytes, for example, the bundle is crc, so the text ends with a newline and
                // Uri + "crc_drd.unity3d".
                Assert.EndsWith("\n" + w.Uri + w.List[asset].bundle + "_drd.unity3d", Label(box, "Text"));
                UnityEngine.Object.Destroy(box);
            }
            Assert.Contains("CRC Mismatch", w.Log.ToString());

            // Bad.prefab names a component NoSuchScript; the load is expected to show the New
            // client box.
            g.StartCoroutine(abm.LoadBundle<GameObject>("Bad.prefab"));
            World.Run(() => GameObject.Find("MessageBox") != null);
            box = GameObject.Find("MessageBox");
            Assert.Equal("New client", Label(box, "Title"));
            Assert.Equal("Please download the new client.    ERR_CODE: SCRIPTS_NOT_COMPATIBLE", Label(box, "Text"));
            UnityEngine.Object.Destroy(box);

            // The rewritten list entry matches the saved one (version 1, crc 0), so the list need
            // not be saved again; the load then succeeds, so the earlier failure does not block
            // retrying this bundle.
            w.Bundle("ghost", 1, false, "g.bytes", "G");
            g.StartCoroutine(abm.LoadBundle<TextAsset>("g.bytes"));
            World.Run(() => abm.GetObj<TextAsset>("g.bytes") != null);
            Assert.Equal("G", abm.GetObj<TextAsset>("g.bytes").text);
        }
    }

    [Fact]
    public void FormsShowHideAndCloseFromLua()
    {
        using (World w = new World())
        {
            w.Bundle("ui_form", 1, false, "UI/Form.prefab", Form);
            w.Start("form = AddForm('UI/Form.prefab')");
            GameObject form = GameObject.Find("Main");
            List<object> heard = new List<object>();
            // The parameter table given to AddButtonClickEvent arrives as data[1].
            EventManager.EventHandler handler = (QueuedAPICall.RequestData c, string err, List<object> data) => heard.Add(data[1]);
            EventManager.AddListener("Test.Closing", handler);
            try
            {
                World.Lua("form:SetVisible(false, false)");
                Assert.False(form.activeSelf);
                World.Lua("form:Show()");
                Assert.True(form.activeSelf);
                World.Lua("form:SetVisible(false, false) form:ShowAlways()");
                Assert.True(form.activeSelf);
                // Close leaves the form active at once; a click made while it closes adds nothing
                // to heard.
                World.Lua("form:AddButtonClickEvent('button', 'Test.Closing', { n = { 1, 'x' } }) form:Close()");
                Assert.True(form.activeSelf);
                GameObject button = GameObject.Find("button");
                button.SendMessage("OnClick");
                World.Run(() => !form.activeSelf);
                Assert.False(form.activeSelf);
                Assert.Empty(heard);

                World.Lua("form:SetVisible(true, false)");
                button.SendMessage("OnClick");
                Assert.Single(heard);

                World.Lua("local ok, err = pcall(AddForm) assert(not ok and string.find(err, 'Request 1 param'))");
                // Show right after Close keeps the form usable: it is not null and its click is
                // heard.
                World.Lua("form:Close() form:Show() assert(form:IsNull() == false)");
                button.SendMessage("OnClick");
                Assert.Equal(2, heard.Count);
                Dictionary<object, object> n = (Dictionary<object, object>)((Dictionary<object, object>)heard[1])["n"];
                // Lua tables arrive as Dictionary<object, object> and Lua numbers as doubles, so {
                // 1, 'x' } becomes keys 1.0 and 2.0 holding 1.0 and "x".
                Assert.Equal(new object[] { 1.0, "x" }, new[] { n[1.0], n[2.0] });
                World.Lua("form:CloseAlways()");
                Assert.True(form.GetComponent<FormManagerMember>().IsClosing);
                button.SendMessage("OnClick");
                Assert.Equal(2, heard.Count);
                // Unity's overloaded == reports a destroyed object as null, and Lua's IsNull then
                // agrees.
                World.Run(() => form == null);
                World.Lua("assert(form:IsNull() == true)");
            }
            finally
            {
                // EventManager is static, so the listener must be removed or later tests would
                // still call it.
                EventManager.RemoveListener("Test.Closing", handler);
            }
        }
    }
}
