using UnityEngine;

/// <summary>
/// Moves the UISlider on its object to a target value, frame by frame, after a delay. A UILabel
/// under it shows the format filled with the current and the target value. The object's n-th bar
/// drives its n-th UISlider and n-th UILabel.
/// </summary>
public class AnimedProcessBar : MonoBehaviour
{
    public float Duration = 0.5f;

    private UISlider mSlider;
    private UILabel mLabel;
    private float mFrom;
    private float mTarget;
    private float mDelay;
    private float mTime = -1f;
    private string mFormat;

    public void setTargetValue(float target, float delay, string format)
    {
        int index = System.Array.IndexOf(gameObject.GetComponents<AnimedProcessBar>(), this);
        UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
        mSlider = gameObject.GetComponents<UISlider>()[index];
        mLabel = index < labels.Length ? labels[index] : null;
        mTarget = target;
        mDelay = delay;
        mFormat = format;
        mTime = 0f;
    }

    void Update()
    {
        if (mTime < 0f)
            return;
        if (mDelay > 0f)
        {
            mDelay -= Time.deltaTime;
            return;
        }
        if (mTime == 0f)
            mFrom = mSlider.value;
        mTime += Time.deltaTime;
        mSlider.value = mTime >= Duration ? mTarget : mFrom + (mTarget - mFrom) * mTime / Duration;
        if (mLabel != null)
            mLabel.text = string.Format(mFormat, mSlider.value, mTarget);
        if (mTime >= Duration)
            mTime = -1f;
    }
}
