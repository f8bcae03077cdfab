/*
 * Checks the code under the UI. The update list is saved as gzip bytes and as ABListRuntime.txt,
 * then read back by Updater.LoadUpdateList or AssetBundleManager. Further tests cover the queue of
 * DelayedEventManager, the time stamp of DebugColorLogger and the eviction order of LRUCache.
 * Tests that need files or a log each build their own World in a using block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using XGame.UI;
using Xunit;

public class DataLayerTests
{
    [Fact]
    public void UpdateListIsSavedAsTextAndGzipAndReadBack()
    {
        using (World w = new World())
        {
            w.Bundle("ui_a", 3, false, "UI/A.prefab", "A");
            w.Bundle("text", 7, false, "lang.txt", "x");
            byte[] gz = w.SaveList();
            // 0x1f is the first byte of every gzip stream, so the returned bytes are compressed.
            Assert.Equal(0x1f, gz[0]);
            string file = Path.Combine(w.Dir, "ABListRuntime.txt");
            // Three lines are appended. One has two fields and one has seven, and the count of 2
            // below shows both are skipped. The eight-field line for UI/A.prefab replaces that
            // asset's entry with bundle ui_b, version 9, deleted True.
            File.AppendAllText(file, "short\tline\n"
                + "UI/A.prefab\tui_b\t9\t1\t2\t3\t0123456789abcdef0123456789abcdef\tTrue\n"
                + "seven\tfields\t1\t1\t2\t3\t0123456789abcdef0123456789abcdef\n");
            int max;
            // max is 9, the highest version on any line, even though that line is deleted; its
            // fifth field, 2, becomes crc32_drd.
            Dictionary<string, Updater.ABUnit> lst = Updater.LoadUpdateList(File.ReadAllText(file), out max);
            Assert.Equal(9, max);
            Assert.Equal(2, lst.Count);
            Assert.Equal("ui_b", lst["UI/A.prefab"].bundle);
            Assert.Equal(2u, lst["UI/A.prefab"].crc32_drd);
            Assert.True(lst["UI/A.prefab"].deleted);
            Assert.Equal(7, lst["lang.txt"].ver);
        }
    }

    [Fact]
    public void ManagerReadsTheGzipListAndGroupsPreDownloads()
    {
        using (World w = new World())
        {
            w.Bundle("ui_main", 2, false, "UI/Main.prefab", "Main", "UI/Item.prefab", "Item");
            w.Bundle("lua", 5, false, "form.txtedlua", "x", "Lang.TXT", "y", "gone.txt", "z", "model.prefab", "m");
            // gone.txt is marked deleted at version 8 and written back into w.List so the saved
            // list carries it.
            Updater.ABUnit gone = w.List["gone.txt"];
            gone.deleted = true;
            gone.ver = 8;
            w.List["gone.txt"] = gone;
            w.Global = Host.MakeScene(w.Uri, w.Uri);

            AssetBundleManager abm = new AssetBundleManager(w.Uri, w.SaveList());
            // MaxVersion 8 comes from the deleted entry, and Count 6 covers every asset of both
            // bundles, yet IsExist is false for the deleted one.
            Assert.Equal(8, abm.MaxVersion);
            Assert.Equal(6, abm.Count());
            Assert.True(abm.IsExist("UI/Main.prefab"));
            Assert.False(abm.IsExist("gone.txt"));
            Assert.False(abm.IsExist("other"));
            // Groups are keyed by bundle in the order added; model.prefab and the deleted gone.txt
            // are left out of lua's group.
            Dictionary<string, List<string>> pre = abm.getAllPreDownloadBundle();
            Assert.Equal(new[] { "ui_main", "lua" }, pre.Keys);
            Assert.Equal(new[] { "UI/Main.prefab", "UI/Item.prefab" }, pre["ui_main"]);
            Assert.Equal(new[] { "form.txtedlua", "Lang.TXT" }, pre["lua"]);
        }
    }

    [Fact]
    public void DelayedEventsQueueUntilStartFireAndClearDrops()
    {
        List<string> heard = new List<string>();
        EventManager.EventHandler handler = delegate (QueuedAPICall.RequestData calldata, string err, List<object> data)
        {
            Assert.NotNull(calldata);
            Assert.Null(err);
            heard.Add(string.Join(",", data));
        };
        EventManager.AddListener("Test.Delayed", handler);
        try
        {
            // While stopped, Fire queues; StartFire delivers in order, each data list starting
            // with the event name.
            DelayedEventManager.StopFire();
            DelayedEventManager.Fire("Test.Delayed", 1, "a");
            DelayedEventManager.Fire("Test.Delayed", 2);
            Assert.Empty(heard);
            DelayedEventManager.StartFire();
            Assert.Equal(new[] { "Test.Delayed,1,a", "Test.Delayed,2" }, heard);

            DelayedEventManager.StopFire();
            DelayedEventManager.Fire("Test.Delayed", 3);
            // ClearDelayed drops the queued event 3, and once started again event 4 arrives at
            // once.
            DelayedEventManager.ClearDelayed();
            DelayedEventManager.StartFire();
            DelayedEventManager.Fire("Test.Delayed", 4);
            Assert.Equal(new[] { "Test.Delayed,1,a", "Test.Delayed,2", "Test.Delayed,4" }, heard);
        }
        finally
        {
            // EventManager's listeners are static, so the handler is removed to keep it out of
            // later tests.
            EventManager.RemoveListener("Test.Delayed", handler);
        }
    }

    [Fact]
    public void ColorLoggerStampsTheTime()
    {
        using (World w = new World())
        {
            DebugColorLogger.Log("hello");
            DebugColorLogger.LogError(42);
            string[] lines = w.Log.ToString().Trim().Split('\n');
            // Stamp format (H:MM:SS.mmm) with a one- or two-digit hour; LogError puts "Error: "
            // before it.
            Assert.Matches(new Regex(@"^\(\d{1,2}:\d\d:\d\d\.\d\d\d\) hello$"), lines[0].TrimEnd());
            Assert.Matches(new Regex(@"^Error: \(\d{1,2}:\d\d:\d\d\.\d\d\d\) 42$"), lines[1].TrimEnd());
        }
    }

    [Fact]
    public void LRUCacheRemovesTheLeastRecentlyUsed()
    {
        List<string> removed = new List<string>();
        // Capacity 2; the callback gets each value that leaves the cache.
        LRUCache<int, string> cache = new LRUCache<int, string>(2, v => removed.Add(v));
        cache.Add(1, "one");
        cache.Add(2, "two");
        Assert.Equal("one", cache.Get(1));
        // Get(1) made key 1 the most recent, so adding 3 removes 2.
        cache.Add(3, "three");
        Assert.Equal(new[] { "two" }, removed);
        Assert.False(cache.ContainsKey(2));
        // Replacing key 1's value reports nothing: "one" never reaches removed.
        cache.Add(1, "uno");
        Assert.Equal("uno", cache.Get(1));
        // Clear reports the remaining values, here "uno" then "three".
        cache.Clear();
        Assert.Equal(new[] { "two", "uno", "three" }, removed);
        Assert.False(cache.ContainsKey(1));
    }
}
