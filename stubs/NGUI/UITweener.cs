// Stand-in for the NGUI toolkit's tweens and ActiveAnimation: a tween moves its value each frame
// along its curve and loops or stops by its style; ActiveAnimation plays an Animation and disables
// the object after a reverse play when asked.
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay,
        IgnoreDisabledState,
    }

    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public float duration = 1f;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public float tweenFactor;

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
            tween = go.AddComponent<T>();
        tween.duration = duration;
        tween.tweenFactor = 0f;
        tween.enabled = true;
        return tween;
    }

    void Update()
    {
        // This always uses scaled Time.deltaTime and has no start delay, unlike NGUI's tweens,
        // which can ignore the time scale and wait out a delay.
        tweenFactor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (tweenFactor >= 1f)
        {
            if (style == Style.Once)
            {
                tweenFactor = 1f;
                OnUpdate(animationCurve.Evaluate(1f));
                enabled = false;
                return;
            }
            // PingPong wraps round here just as Loop does, while NGUI's PingPong plays back from
            // the end.
            tweenFactor -= 1f;
        }
        OnUpdate(animationCurve.Evaluate(tweenFactor));
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.alpha : 1f;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
                w.alpha = value;
        }
    }

    protected override void OnUpdate(float factor)
    {
        value = from + (to - from) * factor;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

public class ActiveAnimation : MonoBehaviour
{
    private Animation mAnim;
    private AnimationOrTween.Direction mDirection;
    private AnimationOrTween.DisableCondition mDisable;

    public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection,
        AnimationOrTween.EnableCondition enableBeforePlay, AnimationOrTween.DisableCondition disableCondition)
    {
        if (enableBeforePlay == AnimationOrTween.EnableCondition.EnableThenPlay)
            anim.gameObject.SetActive(true);
        ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
        if (aa == null)
            aa = anim.gameObject.AddComponent<ActiveAnimation>();
        aa.mAnim = anim;
        aa.mDirection = playDirection;
        aa.mDisable = disableCondition;
        foreach (AnimationState state in anim)
            state.speed = playDirection == AnimationOrTween.Direction.Reverse ? -1f : 1f;
        anim.Play(clipName);
        aa.enabled = true;
        return aa;
    }

    void Update()
    {
        if (mAnim == null || mAnim.isPlaying)
            return;
        enabled = false;
        if ((int)mDisable == (int)mDirection)
            gameObject.SetActive(false);
    }
}
