using System.Collections.Generic;
using UnityEngine;

public class ExpAnimed : MonoBehaviour
{
    public void Init(Dictionary<object, object> table, bool levelUpAudio, bool addExpAudio, GameObject slider)
    {
    }
}
