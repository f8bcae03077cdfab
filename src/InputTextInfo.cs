using UnityEngine;

/// <summary>
/// The input fields whose texts a button's click sends; the ones under it when none are set.
/// </summary>
public class InputTextInfo : MonoBehaviour
{
    public UIInput[] mInput;

    void Awake()
    {
        if (mInput == null || mInput.Length == 0)
            mInput = gameObject.GetComponentsInChildren<UIInput>();
    }

    public string GetInputText(int i)
    {
        return mInput[i].value;
    }
}
