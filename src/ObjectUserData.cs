/*
 * Each object's data is a dictionary held by a component, added on first request, so the data is
 * destroyed with the object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-object data that lives and dies with its GameObject.
/// </summary>
public class ObjectUserData : MonoBehaviour
{
    private Dictionary<string, object> mData = new Dictionary<string, object>();

    public static Dictionary<string, object> Get(GameObject go)
    {
        // Even a read adds the component when it is missing.
        ObjectUserData data = go.GetComponent<ObjectUserData>();
        if (data == null)
            data = go.AddComponent<ObjectUserData>();
        return data.mData;
    }

    public static string GetString(GameObject go, string key)
    {
        object value;
        // A missing key or a null value gives null; any other value gives its ToString.
        return Get(go).TryGetValue(key, out value) && value != null ? value.ToString() : null;
    }
}
