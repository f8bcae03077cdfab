using UnityEngine;

public class WatchLabel : MonoBehaviour
{
    public static void SetLabelSmart(UILabel label, string text)
    {
        label.text = text;
    }
}
