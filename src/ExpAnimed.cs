using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The experience bar animation: the bar fills from startVal to endVal; each whole level passed
/// fills the bar and starts it again from 0. eventName is fired, with the table, when it ends.
/// A new Init replaces the animation that is running.
/// </summary>
public class ExpAnimed : MonoBehaviour
{
    /// 每秒填充的经验条数
    public float speed = 1f;
    public string levelUpSound = "LevelUp";
    public string addExpSound = "AddExp";

    public void Init(Dictionary<object, object> table, bool levelUpAudio, bool addExpAudio, GameObject slider)
    {
        UISlider bar = (slider != null ? slider : gameObject).GetComponent<UISlider>();
        float startVal = (float)(double)table["startVal"];
        float endVal = (float)(double)table["endVal"];
        string eventName = (string)table["eventName"];
        StopAllCoroutines();
        StartCoroutine(Play(bar, startVal, endVal, eventName, table, levelUpAudio, addExpAudio));
    }

    private IEnumerator Play(UISlider bar, float value, float endVal, string eventName, Dictionary<object, object> table,
        bool levelUpAudio, bool addExpAudio)
    {
        float level = (float)Math.Floor(value);
        bar.value = value - level;
        if (addExpAudio)
            PlaySound(addExpSound);
        while (value < endVal)
        {
            yield return null;
            value = Math.Min(Math.Min(value + speed * Time.deltaTime, endVal), level + 1f);
            bar.value = value - level;
            if (value >= level + 1f)
            {
                level += 1f;
                if (levelUpAudio)
                    PlaySound(levelUpSound);
                yield return null;
                bar.value = 0f;
            }
        }
        EventManager.Fire(eventName, new object[] { table });
    }

    // There is no audio device: the sound that plays is logged.
    private static void PlaySound(string sound)
    {
        Debug.Log("Play sound: " + sound);
    }
}
