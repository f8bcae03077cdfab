using UnityEngine;

public class UIDimmer : MonoBehaviour
{
    public static UIDimmer instance;

    public void addExcludePanel(UIPanel panel)
    {
    }
}
