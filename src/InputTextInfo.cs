using UnityEngine;

public class InputTextInfo : MonoBehaviour
{
    public UIInput[] mInput;

    public string GetInputText(int i)
    {
        return mInput[i].value;
    }
}
