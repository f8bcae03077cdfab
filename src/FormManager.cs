using System.Collections.Generic;
using UniLua;
using UnityEngine;

/// <summary>
/// Makes the forms that Lua asks for: each is an instance of its prefab under this object, with a
/// FormManagerMember and a Lua table of UIOperater's functions.
/// </summary>
public class FormManager : MonoBehaviour
{
    private static FormManager mInstance;

    /// 已加载的界面prefab
    public Dictionary<string, GameObject> formPrefabs = new Dictionary<string, GameObject>();

    void Awake()
    {
        mInstance = this;
    }

    public static FormManager Ins()
    {
        return mInstance;
    }

    /// <summary>
    /// Lua: table AddForm(string prefabName)
    /// </summary>
    public static int AddForm(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "table AddForm(string prefabName) Request 1 param.");
        string prefabName = lua.ToString(1);
        FormManager fm = Ins();
        GameObject prefab;
        if (!fm.formPrefabs.TryGetValue(prefabName, out prefab))
        {
            prefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(prefabName);
            LuaRunner.Assert(lua, prefab != null, "FormManager.AddForm: load Form faild:" + prefabName);
            fm.formPrefabs[prefabName] = prefab;
        }

        GameObject form = NGUITools.AddChild(fm.gameObject, prefab);
        form.AddComponent<FormManagerMember>();
        lua.NewTable();
        UIOperater.SetupOperater(lua, fm, form, lua.GetTop());
        return 1;
    }

    public static void Show(GameObject form, Dictionary<string, string> param, bool frosh)
    {
        form.GetComponent<FormManagerMember>().Show(param);
    }

    public static void doClose(GameObject form, bool force)
    {
        FormManagerMember fmm = form.GetComponent<FormManagerMember>();
        // While the close animation plays, the form is closing and takes no clicks.
        fmm.IsClosing |= !force && form.GetComponent<Animation>() != null;
        fmm.setVisible(false, !force);
    }

    public void AddBringForwardObjects(GameObject go)
    {
        StartCoroutine(UIOperater.BringForwardSelfNextFrame(go));
    }

    public void AddBringForwardOnObjects(GameObject go, GameObject parent)
    {
        StartCoroutine(UIOperater.BringForwardOnObjectNextFrame(go, parent));
    }
}
