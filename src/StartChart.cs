using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The star chart: stars kept by id (a sprite with a "name" label and a hidden "flag" sprite under
/// it), line sprites between points, and the chart's size.
/// </summary>
public class StartChart : MonoBehaviour
{
    public string lineSprite = "line";
    public string flagSprite = "flag";
    /// 连线宽度
    public int lineWidth = 2;
    /// 闪烁一次的时间与最暗的透明度
    public float flashTime = 1f;
    public float flashAlpha = 0.3f;
    public int dpi;

    private Dictionary<string, UISprite> mStars = new Dictionary<string, UISprite>();

    /// <summary>
    /// Places the star at (x, y); the same id again moves that star.
    /// </summary>
    public void DrawStar(string id, float x, float y, string spriteName, string starName)
    {
        UISprite star;
        if (!mStars.TryGetValue(id, out star))
        {
            star = AddWidget<UISprite>(transform, id);
            AddWidget<UILabel>(star.transform, "name");
            UISprite flag = AddWidget<UISprite>(star.transform, "flag");
            flag.spriteName = flagSprite;
            flag.gameObject.SetActive(false);
            mStars[id] = star;
        }
        star.transform.localPosition = new Vector3(x, y, 0f);
        star.spriteName = spriteName;
        star.transform.Find("name").GetComponent<UILabel>().text = starName;
    }

    public void DrawStarColor(string id, float r, float g, float b, float a)
    {
        mStars[id].color = new Color(r, g, b, a);
    }

    /// <summary>
    /// Makes the star, or every star when id is null, flicker or stop.
    /// </summary>
    public void SetFlashing(bool enable, string id)
    {
        if (id != null)
            Flash(mStars[id].gameObject, enable);
        else
            foreach (UISprite star in mStars.Values)
                Flash(star.gameObject, enable);
    }

    private void Flash(GameObject star, bool enable)
    {
        TweenAlpha tween = UITweener.Begin<TweenAlpha>(star, flashTime);
        tween.style = UITweener.Style.Loop;
        tween.from = 1f;
        tween.to = flashAlpha;
        // From 1 to flashAlpha and back in each loop.
        tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(0.5f, 1f, 0f, 1f), new Keyframe(1f, 0f, 0f, 1f));
        tween.value = 1f;
        tween.enabled = enable;
    }

    /// <summary>
    /// Shows or hides the star's flag; changeColor gives the flag the star's colour.
    /// </summary>
    public void SetStarFlag(string id, bool enable, bool changeColor)
    {
        UISprite star = mStars[id];
        UISprite flag = star.transform.Find("flag").GetComponent<UISprite>();
        flag.gameObject.SetActive(enable);
        if (changeColor)
            flag.color = star.color;
    }

    /// <summary>
    /// A line sprite from (x1, y1) to (x2, y2): at the middle, as long as the line, turned to it.
    /// </summary>
    public void DrawLine(float x1, float y1, float x2, float y2)
    {
        float dx = x2 - x1, dy = y2 - y1;
        UISprite line = AddWidget<UISprite>(transform, "line");
        line.spriteName = lineSprite;
        line.width = (int)Math.Round(Math.Sqrt(dx * dx + dy * dy));
        line.height = lineWidth;
        line.transform.localPosition = new Vector3((x1 + x2) / 2f, (y1 + y2) / 2f, 0f);
        line.transform.localEulerAngles = new Vector3(0f, 0f, (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI));
    }

    /// <summary>
    /// The border between the areas of radius r around the two points: where the two circles
    /// meet, at right angles to the line between the points through its middle, lengthened by
    /// extra at each end and cut at the edges of the chart (0..w, 0..h).
    /// </summary>
    public void DrawAreaLine(float w, float h, float r, float x1, float y1, float x2, float y2, float extra)
    {
        float dx = x2 - x1, dy = y2 - y1;
        float d = (float)Math.Sqrt(dx * dx + dy * dy);
        float mx = (x1 + x2) / 2f, my = (y1 + y2) / 2f;
        float ux = -dy / d, uy = dx / d;
        float hi = (float)Math.Sqrt(Math.Max(0f, r * r - d * d / 4f)) + extra;
        float lo = -hi;
        Clip(mx, ux, w, ref lo, ref hi);
        Clip(my, uy, h, ref lo, ref hi);
        DrawLine(mx + ux * lo, my + uy * lo, mx + ux * hi, my + uy * hi);
    }

    // Narrows lo..hi along m + t * u so that the coordinate stays within 0..size.
    private static void Clip(float m, float u, float size, ref float lo, ref float hi)
    {
        if (u == 0f)
            return;
        float a = -m / u, b = (size - m) / u;
        lo = Math.Max(lo, Math.Min(a, b));
        hi = Math.Min(hi, Math.Max(a, b));
    }

    public void SetStarChartSize(int w, int h, int dpi)
    {
        UIWidget chart = GetComponent<UIWidget>();
        chart.width = w;
        chart.height = h;
        this.dpi = dpi;
    }

    private static T AddWidget<T>(Transform parent, string name) where T : UIWidget
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }
}
