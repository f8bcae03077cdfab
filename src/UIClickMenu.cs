using UnityEngine;

/// <summary>
/// A menu whose active items stand one below the other.
/// </summary>
public class UIClickMenu : MonoBehaviour
{
    public float ItemHeight = 60f;

    public void Refresh()
    {
        int n = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform item = transform.GetChild(i);
            if (item.gameObject.activeSelf)
                item.localPosition = new Vector3(0f, -ItemHeight * n++, 0f);
        }
    }
}
