using UnityEngine;

public class RenderUITarget : MonoBehaviour
{
    public void addGameObject(ref GameObject go, string index, string type)
    {
    }

    public void releaseTexture(string index)
    {
    }
}
