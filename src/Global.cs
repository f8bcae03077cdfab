using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's start: downloads the asset bundle list, pre-downloads the bundles of forms and
/// texts, then runs main.lua.
/// </summary>
public class Global : MonoBehaviour
{
    public static Global Instance;

    /// 在编辑器中直接从工程目录加载资源
    public bool DebugMode;

    /// 调试模式下仍然使用AssetBundle
    public bool TestAssetBundle;

    /// 资源根地址
    public string RootURI;

    /// 回放下载地址
    public string ReplayURI;

    public AssetBundleManager AssetBundleMgr;

    void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        return Load();
    }

    IEnumerator Load()
    {
        byte[] ablist = null;
        if (!DebugMode || TestAssetBundle)
        {
            string url = RootURI + "ABListRuntime.txt.fcgz";
            WWW www = new WWW(url);
            yield return www;
            if (www.error != null)
            {
                ShowReloginMessageBox(Localization.Get("DowloadFailedErrorTitle"), www.error + "\n" + url, "Again");
                yield break;
            }
            ablist = www.bytes;
        }
        AssetBundleMgr = new AssetBundleManager(RootURI, ablist);

        if (ablist != null)
        {
            foreach (KeyValuePair<string, List<string>> bundle in AssetBundleMgr.getAllPreDownloadBundle())
            {
                yield return StartCoroutine(AssetBundleMgr.LoadBundle<UnityEngine.Object>(bundle.Value[0], true));
                // A failed download has shown its message box already.
                if (!AssetBundleMgr.DownloadOK)
                    yield break;
            }
        }

        yield return StartCoroutine(AssetBundleMgr.LoadBundle<TextAsset>("main.lua"));
        TextAsset main = AssetBundleMgr.GetObj<TextAsset>("main.lua");
        if (main != null)
            LuaRunner.Run(main.text, "main.lua");
    }

    /// <summary>
    /// Shows the message box view under the FormManager; its button closes it and calls onClick.
    /// </summary>
    public static GameObject ShowMessageBox(string title, string text, string button, Action onClick)
    {
        GameObject box = NGUITools.AddChild(FormManager.Ins().gameObject, (GameObject)Resources.Load("UI/MessageBox"));
        box.transform.Find("Title").GetComponent<UILabel>().text = title;
        box.transform.Find("Text").GetComponent<UILabel>().text = text;
        GameObject btn = box.transform.Find("Button").gameObject;
        btn.GetComponent<UILabel>().text = button;
        UIEventListener.Get(btn).onClick = delegate
        {
            NGUITools.Destroy(box);
            if (onClick != null)
                onClick();
        };
        return box;
    }

    /// <summary>
    /// 显示错误对话框，点击按钮后重新加载
    /// </summary>
    public void ShowReloginMessageBox(string title, string text, string button)
    {
        Debug.LogError(title + ": " + text);
        ShowMessageBox(title, text, button, delegate
        {
            // Starting over: the forms made so far go, so that main.lua makes them once.
            foreach (FormManagerMember form in FormManager.Ins().gameObject.GetComponentsInChildren<FormManagerMember>())
                Destroy(form.gameObject);
            FormManager.Ins().formPrefabs.Clear();
            StartCoroutine(Load());
        });
    }
}
