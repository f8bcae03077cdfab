using UnityEngine;

public class AnimedProcessBar : MonoBehaviour
{
    public void setTargetValue(float target, float delay, string format)
    {
    }
}
