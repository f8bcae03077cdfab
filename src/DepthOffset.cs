using UnityEngine;

public class DepthOffset : MonoBehaviour
{
    public bool AlsoAdjustChild;
    public UIRect.AnchorUpdate UpdateWhen;
    public UIRect Parent;
}
