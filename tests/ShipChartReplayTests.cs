/*
 * Drives the ship, experience-bar, star-chart and replay calls of a form from Lua and checks the
 * objects, sliders and events they leave. Each test opens a World with the Main form added and
 * reads results through GameObject.Find or the event tables gathered by Listen. Ship models are
 * written under Resources and deleted afterwards, and replays go into the World's folder.
 * World.Run advances frames while tests wait for an effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using XGame.UI;
using Xunit;

public class ShipChartReplayTests
{
    /// <summary>
    /// icon has a RenderUITarget and plain does not, which the error test relies on; bar is a bare
    /// slider the experience animation can drive.
    /// </summary>
    const string Form = "Main\nMain/icon UITexture RenderUITarget\nMain/plain UITexture\nMain/dock ShipDragDropItem\n"
        + "Main/exp UISlider ExpAnimed\nMain/bar UISlider\nMain/chart UIWidget StartChart\n";

    // The world with the form bundled; Lua's global "form" is an instance of it.
    static World Open()
    {
        World w = new World();
        w.Bundle("ui_chart", 1, false, "UI/Chart.prefab", Form);
        w.Start("");
        World.Lua("form = AddForm('UI/Chart.prefab')");
        return w;
    }

    // Runs body while the event's data tables are added to heard.
    static void Listen(string name, List<Dictionary<object, object>> heard, Action body)
    {
        EventManager.EventHandler h = delegate (QueuedAPICall.RequestData c, string err, List<object> data)
        {
            // data[1] is the table sent from Lua, as a dictionary with object keys.
            heard.Add((Dictionary<object, object>)data[1]);
        };
        EventManager.AddListener(name, h);
        try
        {
            body();
        }
        finally
        {
            EventManager.RemoveListener(name, h);
        }
    }

    static T Get<T>(string path) where T : Component
    {
        return GameObject.Find(path).GetComponent<T>();
    }

    [Fact]
    public void ShipIsBuiltShownInItsTargetAndReleased()
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Ships");
        Directory.CreateDirectory(dir);
        string[] models = { "TestHull", "TestGun", "TestEngine" };
        // Each model file holds a single object named after the file.
        foreach (string m in models)
            File.WriteAllText(Path.Combine(dir, m + ".prefab"), m + "\n");
        try
        {
            using (World w = Open())
            {
                // getShipGameObject is called with a dot, taking no self; it builds a Ship object
                // with the hull under it and each part under the hull. SetIconGameObject holds
                // each object under icon by key, and getGameObject returns a "(Clone)".
                World.Lua("ship = form.getShipGameObject('TestHull', {'TestGun', 'TestEngine'})\n"
                    + "form:SetIconGameObject('icon', ship, '1')\n"
                    + "form:SetIconGameObject('icon', form.getGameObject('Ships/TestGun'), '2', 'model')");
                Assert.NotNull(GameObject.Find("icon/Ship/TestHull/TestGun"));
                Assert.NotNull(GameObject.Find("icon/Ship/TestHull/TestEngine"));
                Assert.NotNull(GameObject.Find("icon/TestGun(Clone)"));
                // Releasing key 1 destroys the whole ship and leaves the clone held by key 2.
                World.Lua("form:ReleaseIconGameObject('icon', '1')");
                Assert.Null(GameObject.Find("TestHull"));
                Assert.NotNull(GameObject.Find("icon/TestGun(Clone)"));
                // A reused index releases the object that held it.
                World.Lua("form:SetIconGameObject('icon', form.getGameObject('Ships/TestEngine'), '2', 'model')");
                Assert.Null(GameObject.Find("TestGun(Clone)"));
                World.Lua("form:ReleaseIconGameObject('icon', '2')");
                Assert.Null(GameObject.Find("TestEngine(Clone)"));

                World.Lua("form:SetShipDragEnable('dock', false)");
                Assert.False(Get<ShipDragDropItem>("dock").enabled);
                World.Lua("form:SetShipDragEnable('dock', true)");
                Assert.True(Get<ShipDragDropItem>("dock").enabled);
            }
        }
        finally
        {
            foreach (string m in models)
                File.Delete(Path.Combine(dir, m + ".prefab"));
            Directory.Delete(dir);
        }
    }

    [Fact]
    public void MissingModelsAndComponentsAreLuaErrors()
    {
        using (World w = Open())
        {
            // An unknown hull gives an error naming initBody, and plain, lacking a RenderUITarget,
            // is refused with "RenderUITarget is not exists"; release and drag calls on plain fail
            // too.
            World.Lua("local ok, err = pcall(form.getShipGameObject, 'TestNone', {})\n"
                + "assert(not ok and string.find(err, 'initBody', 1, true))\n"
                + "assert(not pcall(form.getGameObject, 'Ships/TestNone'))\n"
                + "ok, err = pcall(form.SetIconGameObject, form, 'plain', form.GameObject, '1')\n"
                + "assert(not ok and string.find(err, 'RenderUITarget is not exists', 1, true))\n"
                + "assert(not pcall(form.ReleaseIconGameObject, form, 'plain', '1'))\n"
                + "assert(not pcall(form.SetShipDragEnable, form, 'plain', true))");
        }
    }

    [Fact]
    public void ExpBarFillsPastEachLevelAndFiresItsEvent()
    {
        using (World w = Open())
        {
            UISlider bar = Get<UISlider>("bar");
            List<float> values = new List<float>();
            List<Dictionary<object, object>> heard = new List<Dictionary<object, object>>();
            Listen("Test.Chart.Exp", heard, delegate
            {
                // SetExpProgressBar only looks the component up.
                World.Lua("form:SetExpProgressBar('exp', 1, 0.5, 2.25, 0, 0, true, 'Test.Chart.Exp')\n"
                    + "form:PlayExpAnimation('exp', {startVal = 0.5, endVal = 2.25, eventName = 'Test.Chart.Exp'}, true, false, 'bar')");
                // The bar runs from 0.5 to 2.25: it fills to 1 and restarts at 0 at each of the
                // two levels crossed, then stops at 0.25.
                Assert.True(World.Run(delegate { values.Add(bar.value); return heard.Count > 0; }));
            });
            // endVal was a Lua number, so it comes back as a double.
            Assert.Equal(2.25, Assert.Single(heard)["endVal"]);
            Assert.Equal(0.5f, values[0]);
            Assert.Equal(new[] { 1f, 0f, 1f, 0f }, values.FindAll(v => v == 1f || v == 0f));
            Assert.Equal(0.25f, bar.value, 3);
            // exp stays at 0, since the animation drove bar and SetExpProgressBar set nothing.
            Assert.Equal(0f, Get<UISlider>("exp").value);
            // Two LevelUp sounds, one per level crossed, and no AddExp sound with the flags true,
            // false.
            Assert.Equal(2, w.Log.ToString().Split("Play sound: LevelUp").Length - 1);
            Assert.DoesNotContain("Play sound: AddExp", w.Log.ToString());

            // Without a slider it plays on its own; only the add-experience sound is asked for.
            heard.Clear();
            Listen("Test.Chart.Exp2", heard, delegate
            {
                World.Lua("form:PlayExpAnimation('exp', {startVal = 3.2, endVal = 3.5, eventName = 'Test.Chart.Exp2'}, false, true)");
                Assert.True(World.Run(() => heard.Count > 0));
            });
            // exp itself goes from 3.2 to 3.5 and shows the part past the level, 0.5; no level is
            // crossed, so LevelUp stays at 2.
            Assert.Equal(0.5f, Get<UISlider>("exp").value, 3);
            Assert.Contains("Play sound: AddExp", w.Log.ToString());
            Assert.Equal(2, w.Log.ToString().Split("Play sound: LevelUp").Length - 1);

            // Played again while running, the new animation replaces the first, which never fires.
            heard.Clear();
            // Both listeners feed the same heard list, so a single entry proves the first
            // animation never fired.
            Listen("Test.Chart.Exp3", heard, () => Listen("Test.Chart.Exp4", heard, delegate
            {
                World.Lua("form:PlayExpAnimation('exp', {startVal = 0, endVal = 0.9, eventName = 'Test.Chart.Exp3'}, false, false)");
                // With a condition that never holds, Run lets the frames pass: 5 before the second
                // call, 60 after it.
                World.Run(() => false, 5);
                World.Lua("form:PlayExpAnimation('exp', {startVal = 0.1, endVal = 0.4, eventName = 'Test.Chart.Exp4'}, false, false)");
                World.Run(() => false, 60);
            }));
            Assert.Equal(0.4, Assert.Single(heard)["endVal"]);
            Assert.Equal(0.4f, Get<UISlider>("exp").value, 3);
        }
    }

    [Fact]
    public void ExpCallsOnMissingObjectsOrWithoutATableAreLuaErrors()
    {
        using (World w = Open())
        {
            // A missing object, or data that is not a table, is a Lua error.
            World.Lua("assert(not pcall(form.SetExpProgressBar, form, 'none', 1, 0, 1, 0, 0, true, 'e'))\n"
                + "assert(not pcall(form.PlayExpAnimation, form, 'none', {}, true, true))\n"
                + "assert(not pcall(form.PlayExpAnimation, form, 'exp', 'x', true, true))");
        }
    }

    [Fact]
    public void StarChartDrawsStarsLinesAndItsSize()
    {
        using (World w = Open())
        {
            // SetStarChartSize truncates 400.7 to a width of 400. A second DrawStar with id s1
            // moves that star to (30, 40) instead of adding one, so the chart holds s1, s2 and
            // three lines. s2's flag is shown and then hidden.
            World.Lua("form:SetStarChartSize('chart', 400.7, 300, 2)\n"
                + "form:DrawStar('chart', 's1', 10, 20, 'red', 'Sol')\n"
                + "form:DrawStar('chart', 's2', 50, 20, 'blue', 'Vega')\n"
                + "form:DrawStar('chart', 's1', 30, 40, 'red', 'Sol')\n"
                + "form:DrawStarColor('chart', 's1', 1, 0, 0, 0.5)\n"
                + "form:SetStarFlag('chart', 's1', true, true)\n"
                + "form:SetStarFlag('chart', 's2', true)\n"
                + "form:SetStarFlag('chart', 's2', false)\n"
                + "form:DrawLine('chart', 0, 0, 30, 40)\n"
                + "form:DrawAreaLine('chart', 100, 100, 10, 20, 50, 36, 50, 1)\n"
                + "form:DrawAreaLine('chart', 100, 100, 13, 95, 50, 95, 60, 0)");
            UIWidget chart = Get<UIWidget>("chart");
            Assert.Equal(new[] { 400, 300 }, new[] { chart.width, chart.height });
            Transform t = chart.transform;
            UISprite s1 = Get<UISprite>("chart/s1");
            Assert.Equal(new[] { "s1", "s2", "line", "line", "line" }, Names(t));
            Assert.Equal("(30, 40, 0)", s1.transform.localPosition.ToString());
            Assert.Equal("red", s1.spriteName);
            Assert.Equal("Sol", Get<UILabel>("chart/s1/name").text);
            // DrawStarColor colours the star and its flag alike; s2's hidden flag stays white.
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), s1.color);
            Assert.Equal(s1.color, Get<UISprite>("chart/s1/flag").color);
            Assert.False(t.Find("s2/flag").gameObject.activeSelf);
            Assert.Equal(Color.white, t.Find("s2/flag").GetComponent<UISprite>().color);

            // Lines: middle, length and angle; the second area line is cut at x = 100.
            Line(t.GetChild(2), 15f, 20f, 50, 53.13f);
            // Child 2, from (0,0) to (30,40), is √(30²+40²) = 50 long at atan2(40,30) = 53.13°.
            // Child 3 is vertical and 14 long. Child 4 runs horizontally from 83 to the cut at
            // 100, so its middle is 91.5 and it is 17 long.
            Line(t.GetChild(3), 28f, 50f, 14, 90f);
            Line(t.GetChild(4), 91.5f, 55f, 17, 180f);

            // Flashing dims every star within 10 frames; false with s2 stops that star alone and
            // gives it alpha 1, while s1 keeps flashing.
            World.Lua("form:SetStarFlashing('chart', true)");
            World.Run(() => false, 10);
            Assert.True(s1.alpha < 0.9f && Get<UISprite>("chart/s2").alpha < 0.9f);
            World.Lua("form:SetStarFlashing('chart', false, 's2')");
            World.Run(() => false, 5);
            Assert.True(s1.alpha < 0.9f);
            Assert.Equal(1f, Get<UISprite>("chart/s2").alpha);
        }
    }

    static string[] Names(Transform t)
    {
        string[] names = new string[t.childCount];
        for (int i = 0; i < names.Length; i++)
            names[i] = t.GetChild(i).name;
        return names;
    }

    /// <summary>
    /// Positions are compared to 3 decimal places, the angle about z to 2.
    /// </summary>
    static void Line(Transform line, float x, float y, int length, float angle)
    {
        Assert.Equal(x, line.localPosition.x, 3);
        Assert.Equal(y, line.localPosition.y, 3);
        Assert.Equal(length, line.GetComponent<UISprite>().width);
        Assert.Equal(angle, line.localEulerAngles.z, 2);
    }

    [Fact]
    public void ReplayIsDownloadedUnzippedAndFiredWithItsType()
    {
        using (World w = Open())
        {
            // 500 copies of "turn;", 2500 characters, gzipped into r5.rpl.gz in the World's
            // folder.
            string text = new StringBuilder().Insert(0, "turn;", 500).ToString();
            using (FileStream file = File.Create(Path.Combine(w.Dir, "r5.rpl.gz")))
            using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(file, System.IO.Compression.CompressionMode.Compress))
                gz.Write(Encoding.UTF8.GetBytes(text));
            List<Dictionary<object, object>> heard = new List<Dictionary<object, object>>();
            Listen("Event.Replay.DownloadFinished", heard, delegate
            {
                // SyncWWW takes a replay id and a type; it fetches id + ".rpl.gz", unzips it and
                // fires Event.Replay.DownloadFinished with data and type, and no err.
                World.Lua("form.SyncWWW('r5', 'pvp')");
                Assert.True(World.Run(() => heard.Count > 0));
            });
            Assert.Equal(text, Assert.Single(heard)["data"]);
            Assert.Equal("pvp", heard[0]["type"]);
            Assert.False(heard[0].ContainsKey("err"));
        }
    }

    [Fact]
    public void MissingReplayFiresErrAndType()
    {
        using (World w = Open())
        {
            List<Dictionary<object, object>> heard = new List<Dictionary<object, object>>();
            Listen("Event.Replay.DownloadFinished", heard, delegate
            {
                // For a missing file the event carries err, naming none5.rpl.gz, and the type, but
                // no data.
                World.Lua("form.SyncWWW('none5', 'pve')");
                Assert.True(World.Run(() => heard.Count > 0));
            });
            Assert.Contains("none5.rpl.gz", (string)Assert.Single(heard)["err"]);
            Assert.Equal("pve", heard[0]["type"]);
            Assert.False(heard[0].ContainsKey("data"));
        }
    }
}
