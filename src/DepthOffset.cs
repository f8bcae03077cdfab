using UnityEngine;

/// <summary>
/// Keeps its widget one depth above Parent, and its children's widgets too when AlsoAdjustChild
/// is set: when it is enabled, or every frame, as UpdateWhen says.
/// </summary>
public class DepthOffset : MonoBehaviour
{
    public bool AlsoAdjustChild;
    public UIRect.AnchorUpdate UpdateWhen;
    public UIRect Parent;

    void OnEnable()
    {
        Adjust();
    }

    void Start()
    {
        Adjust();
    }

    void Update()
    {
        if (UpdateWhen == UIRect.AnchorUpdate.OnUpdate)
            Adjust();
    }

    void Adjust()
    {
        if (Parent == null)
            return;
        UIPanel panel = Parent as UIPanel;
        int depth = (panel != null ? panel.depth : ((UIWidget)Parent).depth) + 1;
        UIWidget[] widgets = AlsoAdjustChild ? gameObject.GetComponentsInChildren<UIWidget>() : gameObject.GetComponents<UIWidget>();
        foreach (UIWidget w in widgets)
            w.depth = depth;
    }
}
