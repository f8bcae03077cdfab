/*
 * SetLabelSmart writes text that is not a number straight to the label and stops any running
 * count. When both the label's current text and the new text parse as invariant-culture numbers,
 * it stores them on the label's WatchLabel, adding one if needed, and restarts the timer. Update
 * then shows the rounded straight-line value until Duration has passed, and ends on the exact new
 * text.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Counts a label from its old number to the new one, frame by frame, then shows the exact text.
/// </summary>
public class WatchLabel : MonoBehaviour
{
    public float Duration = 0.5f;

    private UILabel mLabel;
    private double mFrom;
    private double mTo;
    private string mText;
    private float mTime;

    public static void SetLabelSmart(UILabel label, string text)
    {
        double from, to;
        WatchLabel watch = label.GetComponent<WatchLabel>();
        if (!TryNumber(label.text, out from) || !TryNumber(text, out to))
        {
            if (watch != null)
                watch.enabled = false;
            label.text = text;
            return;
        }
        if (watch == null)
            watch = label.gameObject.AddComponent<WatchLabel>();
        watch.mLabel = label;
        watch.mFrom = from;
        watch.mTo = to;
        watch.mText = text;
        watch.mTime = 0f;
        watch.enabled = true;
    }

    static bool TryNumber(string text, out double value)
    {
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    void Update()
    {
        mTime += Time.deltaTime;
        if (mTime >= Duration)
        {
            mLabel.text = mText;
            enabled = false;
            return;
        }
        // For example, counting from 10 to 20 with Duration 0.5, an mTime of 0.2 gives 10 + 10 *
        // 0.2 / 0.5 = 14.
        double value = mFrom + (mTo - mFrom) * mTime / Duration;
        mLabel.text = Math.Round(value).ToString(CultureInfo.InvariantCulture);
    }
}
