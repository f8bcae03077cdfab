using UnityEngine;

/// <summary>
/// A ship built from its models: the hull under the ship, the parts attached to the hull.
/// </summary>
public class ShipObject : MonoBehaviour
{
    /// 舰船模型在Resources中的目录
    public const string ModelPath = "Ships/";

    private GameObject mBody;

    /// <summary>
    /// Loads the hull's model under the ship; false when the model is not there.
    /// </summary>
    public bool initBody(string hull)
    {
        mBody = AddModel(gameObject, hull);
        return mBody != null;
    }

    public void addPart(string part)
    {
        AddModel(mBody, part);
    }

    private static GameObject AddModel(GameObject parent, string name)
    {
        GameObject prefab = Resources.Load(ModelPath + name) as GameObject;
        if (prefab == null)
            return null;
        return NGUITools.AddChild(parent, prefab);
    }
}
