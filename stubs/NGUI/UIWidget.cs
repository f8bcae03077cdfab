// Stand-in for the NGUI toolkit's widgets: they hold their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
    }

    public GameObject anchorTarget;
    public int leftAnchor;
    public int bottomAnchor;
    public int rightAnchor;
    public int topAnchor;

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        anchorTarget = go;
        leftAnchor = left;
        bottomAnchor = bottom;
        rightAnchor = right;
        topAnchor = top;
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(width, height); }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIPanel : UIRect
{
    public float alpha = 1f;
    public int depth;
    public float height = 100f;
}

public class UIRoot : MonoBehaviour
{
}

public class UIButtonColor : MonoBehaviour
{
    public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
    public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
    private Color mDefaultColor = Color.white;

    public Color defaultColor
    {
        get { return mDefaultColor; }
        set { mDefaultColor = value; }
    }
}

public class UIButton : UIButtonColor
{
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    private bool mIsEnabled = true;

    /// <summary>
    /// Only stores the flag; NGUI's UIButton also checks its collider and switches the button's
    /// colour state.
    /// </summary>
    public bool isEnabled
    {
        get { return mIsEnabled; }
        set { mIsEnabled = value; }
    }
}

public class UIToggle : MonoBehaviour
{
    public UIWidget activeSprite;
    public bool value;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

public class UITextList : MonoBehaviour
{
    public List<string> lines = new List<string>();

    public void Add(string text, bool updateVisible)
    {
        lines.Add(text);
    }

    public void Clear()
    {
        lines.Clear();
    }
}

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public string value;

    public void AddItem(string text)
    {
        items.Add(text);
    }
}

// The object's texture comes from the url, downloaded through WWW.
public class DownloadTexture : MonoBehaviour
{
    public string url;
    private string mLoaded;

    System.Collections.IEnumerator Start()
    {
        while (true)
        {
            if (!string.IsNullOrEmpty(url) && url != mLoaded)
            {
                mLoaded = url;
                WWW www = new WWW(url);
                yield return www;
                UITexture ut = GetComponent<UITexture>();
                if (www.error == null && ut != null)
                    ut.mainTexture = new Texture { name = url };
            }
            yield return null;
        }
    }
}
