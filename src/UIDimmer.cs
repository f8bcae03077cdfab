/*
 * Each frame, every active panel on this object or below it that is neither excluded nor already
 * dimmed has its alpha saved in mDimmed and set to DimAlpha. Excluding a panel, or disabling the
 * component, puts the saved alpha back through Restore.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While enabled, dims the panels under the UI root, all but the excluded ones.
/// </summary>
public class UIDimmer : MonoBehaviour
{
    public static UIDimmer instance;

    public float DimAlpha = 0.5f;

    private List<UIPanel> mExclude = new List<UIPanel>();
    private Dictionary<UIPanel, float> mDimmed = new Dictionary<UIPanel, float>();

    void Awake()
    {
        instance = this;
    }

    public void addExcludePanel(UIPanel panel)
    {
        mExclude.Add(panel);
        Restore(panel);
    }

    void Update()
    {
        foreach (UIPanel panel in gameObject.GetComponentsInChildren<UIPanel>())
        {
            // Panels that are already dimmed are skipped, so the saved alpha stays the original
            // one and not DimAlpha.
            if (mExclude.Contains(panel) || mDimmed.ContainsKey(panel))
                continue;
            mDimmed[panel] = panel.alpha;
            panel.alpha = DimAlpha;
        }
    }

    void OnDisable()
    {
        // The keys are copied first because Restore removes entries from mDimmed during the loop.
        foreach (UIPanel panel in new List<UIPanel>(mDimmed.Keys))
            Restore(panel);
    }

    void Restore(UIPanel panel)
    {
        float alpha;
        if (mDimmed.TryGetValue(panel, out alpha))
        {
            panel.alpha = alpha;
            mDimmed.Remove(panel);
        }
    }
}
