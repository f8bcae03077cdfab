using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows objects in its UITexture. The engine renders them; here each is kept under the target by
/// its index, with its type.
/// </summary>
public class RenderUITarget : MonoBehaviour
{
    private Dictionary<string, GameObject> mObjects = new Dictionary<string, GameObject>();
    private Dictionary<string, string> mTypes = new Dictionary<string, string>();

    /// <summary>
    /// Keeps go under the target by its index; an object that held the index is released first.
    /// </summary>
    public void addGameObject(ref GameObject go, string index, string type)
    {
        GameObject old;
        if (mObjects.TryGetValue(index, out old) && old != go)
            releaseTexture(index);
        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        mObjects[index] = go;
        mTypes[index] = type;
    }

    /// <summary>
    /// Destroys the object of that index and frees its slot.
    /// </summary>
    public void releaseTexture(string index)
    {
        GameObject go;
        if (!mObjects.TryGetValue(index, out go))
            return;
        Destroy(go);
        mObjects.Remove(index);
        mTypes.Remove(index);
    }
}
