using UnityEngine;

public class UIClickMenu : MonoBehaviour
{
    public void Refresh()
    {
    }
}
