// The host: it plays the Unity engine's part only. It makes the scene's objects, sets the
// inspector fields, runs frames, delivers one click and prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// The scene: a UI root holding the camera and the "Global" object (Global, FormManager).
    /// </summary>
    public static Global MakeScene(string rootUri, string replayUri)
    {
        GameObject root = new GameObject("UIRoot");
        root.AddComponent<UIRoot>();
        root.AddComponent<UIDimmer>();
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = root.transform;
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        GameObject go = new GameObject("Global");
        go.transform.parent = root.transform;
        Global global = go.AddComponent<Global>();
        go.AddComponent<FormManager>();
        global.RootURI = rootUri;
        global.ReplayURI = replayUri;
        global.DebugMode = false;
        return global;
    }

    public static void Main()
    {
        string www = new Uri(Path.Combine(AppContext.BaseDirectory, "www") + "/").AbsoluteUri;
        MakeScene(www, www);
        EventManager.AddListener("Event.Main.Click", delegate (XGame.UI.QueuedAPICall.RequestData calldata, string err, List<object> data)
        {
            Dictionary<object, object> exdata = (Dictionary<object, object>)data[1];
            Console.WriteLine("event: " + data[0] + " id=" + exdata["id"]);
        });

        PlayerLoop.RunUntil(() => GameObject.Find("title") != null, 100);
        GameObject title = GameObject.Find("title");
        Console.WriteLine("title: " + (title == null ? "(none)" : title.GetComponent<UILabel>().text));
        GameObject button = GameObject.Find("button");
        if (button != null)
            button.SendMessage("OnClick");
        PlayerLoop.RunFrame();
    }
}
