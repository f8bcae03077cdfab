// Stand-in for the NGUI toolkit's layout and scrolling: UIGrid and UITable lay their active
// children out in cells; UIScrollView keeps its drag amount.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).gameObject.activeSelf)
                list.Add(transform.GetChild(i));
        return list;
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
            list[i].localPosition = arrangement == Arrangement.Vertical ? new Vector3(0f, -i * cellHeight, 0f) : new Vector3(i * cellWidth, 0f, 0f);
    }
}

// A table of one column: each active child goes below the one before, by its widget's height.
public class UITable : MonoBehaviour
{
    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            child.localPosition = new Vector3(0f, y, 0f);
            UIWidget w = child.gameObject.GetComponent<UIWidget>();
            y -= w != null ? w.height : 0;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public float dragX;
    public float dragY;

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        dragX = x;
        dragY = y;
    }

    public void ResetPosition()
    {
        transform.localPosition = new Vector3(0f, 0f, 0f);
    }
}

// Centres the scroll view on its nearest child: the first active one after a reset.
public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject;

    public void Recenter()
    {
        centeredObject = null;
        for (int i = 0; i < transform.childCount && centeredObject == null; i++)
            if (transform.GetChild(i).gameObject.activeSelf)
                centeredObject = transform.GetChild(i).gameObject;
    }
}

public class UIDragScrollView : MonoBehaviour
{
}
