// Stand-in for the NGUI toolkit's NGUITools, Localization, UICamera and UIEventListener.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Unlike NGUI's AddChild, the copy is not moved to the parent's layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        return go;
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        GameObject go = obj as GameObject;
        if (go)
            go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }

    // Adds the adjustment to the depth of every widget and panel under go.
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
            w.depth += adjustment;
        foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>())
            p.depth += adjustment;
        // Returns the adjustment itself, where NGUI returns a code telling whether panels, widgets
        // or nothing were adjusted.
        return adjustment;
    }

    // Puts go's widgets above every other widget under the same root.
    public static void BringForward(GameObject go)
    {
        Transform root = go.transform;
        while (root.parent != null)
            root = root.parent;
        int max = int.MinValue, min = int.MaxValue;
        List<UIWidget> mine = new List<UIWidget>(go.GetComponentsInChildren<UIWidget>());
        foreach (UIWidget w in root.gameObject.GetComponentsInChildren<UIWidget>())
        {
            if (mine.Contains(w))
                min = Math.Min(min, w.depth);
            else
                max = Math.Max(max, w.depth);
        }
        // Unlike NGUI, which shifts by a fixed large step and then renormalises depths, this moves
        // go just above the other widgets by widget depth: other widgets up to depth 5 and go's
        // lowest at 2 give an adjustment of +4.
        if (mine.Count > 0 && max != int.MinValue && min <= max)
            AdjustDepth(go, max + 1 - min);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T c = t.gameObject.GetComponent<T>();
            if (c != null)
                return c;
        }
        return null;
    }
}

// Reads Resources/Localization.txt beside the program: "KEY,Text" lines. A missing key answers
// itself.
public static class Localization
{
    private static Dictionary<string, string> sTexts;

    public static string Get(string key)
    {
        if (sTexts == null)
        {
            sTexts = new Dictionary<string, string>();
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt");
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int comma = line.IndexOf(',');
                    if (comma > 0)
                        sTexts[line.Substring(0, comma)] = line.Substring(comma + 1).Replace("\\n", "\n");
                }
        }
        string text;
        return sTexts.TryGetValue(key, out text) ? text : key;
    }
}

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera;

    void Awake()
    {
        if (mainCamera == null)
            mainCamera = GetComponent<Camera>();
    }
}

// NGUI's input sends OnClick to the object that was clicked; the listener passes it on.
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
            listener = go.AddComponent<UIEventListener>();
        return listener;
    }

    void OnClick()
    {
        if (onClick != null)
            onClick(gameObject);
    }
}
