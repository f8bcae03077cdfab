/*
 * Loads assets by name, either straight from the project folder in debug mode or from AssetBundles
 * named in a gzip-compressed asset list, and keeps bundles and loaded objects in two LRU caches.
 * The constructor decompresses the list and parses it into mABList through Updater.LoadUpdateList.
 * LoadBundle is the coroutine that does the loading, and GetObj reads its result from mObjs
 * afterwards. LoadBundleBlocked steps LoadBundle by hand for synchronous use, while
 * LoadBundleAndCallbackWhenComplete runs it on Global.Instance and passes the result to a
 * callback. Only one bundle download runs at a time: mDownloading holds the URL being fetched and
 * mSameLoading holds the asset names in flight, and coroutines wait a frame at a time until both
 * are free.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniExtensions.Zlib;

/// <summary>
/// AssetBundle和Resource统一资源加载管理器
/// 加载机制：
/// Resource: 工程Resource目录下，PC Play和真机不需要ABListRuntime.txt，加载失败则判断是否是AssetBundle资源
/// AssetBundle: 缓存目录下，ABListRuntime.txt(CacheRootPath)；热更目录下，ABListUpdateOut.txt(StreamingRootPath)
/// </summary>
public class AssetBundleManager
{
    /// 在Assets目录下的资源绝对地址，用于从工程Resource目录加载资源
    public const string SOURCE_PATH = "Assets/Game/RTDResources/";

    /// ABListRuntime文件中包含的最大版本号
    public int MaxVersion;
    
    /// AB资源加载成功失败标记
    public bool DownloadOK;

    /// WWW用于记录AssetBundle和其他东西(也可能是Resources)加载进度，喜欢进度条的同学可以参考实现之 
    public WWW Download;

    // Key为asset production bundle 的名字，Value为Bundle的信息
    private Dictionary<string, Updater.ABUnit> mABList;

    /// 资源定位根地址，CacheRootPath和StreamingRootPath
    private string mRootUri;

    /// AB资源绑定的运行平台设备名，DevicePC用"drd"表示，其他设备名与ABUpdater的输出参数相关
    private string mDeviceAbname;

    // 加载完的Object(AssetBundle和Resource)进行缓存以便重用，使用LRU机制清除
    private LRUCache<string, UnityEngine.Object> mObjs = new LRUCache<string, UnityEngine.Object>(
        100, null);
    
    // 加载完的AssetBundle进行缓存以便重用，使用LRU机制清除
    private LRUCache<string, AssetBundle> mAssetBundles = new LRUCache<string, AssetBundle>(
        10, onLRUBeforAssetBundleRemove);

    /// <summary>
    /// Eviction callback of mAssetBundles. Unload(false) frees the bundle but keeps objects already
    /// loaded from it alive, so entries in mObjs stay usable.
    /// </summary>
    private static void onLRUBeforAssetBundleRemove(AssetBundle assetBundle)
    {
        assetBundle.Unload(false);
    }

    // 用于标记同时在加载的资源，避免重复加载
    private HashSet<string> mSameLoading = new HashSet<string>();
    
    // 用于标记正在加载的bundle的文件名，避免重复加载
    private string mDownloading = string.Empty;

    /// <summary>
    /// 构造函数，加载AssetBundle列表的版本号，用于检查热更新
    /// </summary>
    public AssetBundleManager(string rootUri, byte[] gziped_ablist)
    {
        mRootUri = rootUri;
        mDeviceAbname = "drd";

        // Without a list, mABList stays null and MaxVersion stays 0.
        if (gziped_ablist != null)
        {
            MemoryStream msInput = new MemoryStream(gziped_ablist);
            byte[] ungzip_buffer = new byte[0];
            using (GZipStream ungzip_stream = new GZipStream(msInput, CompressionMode.Decompress))
            {
                byte[] buffer = new byte[1024];
                int nRead = -1;
                msInput.Seek(0, SeekOrigin.Begin);
                // Reads until Read returns 0, growing ungzip_buffer by exactly the bytes read on
                // each pass. For reads of 1024, 1024, 452 and then 0, it grows to 1024, 2048 and
                // 2500 bytes and then stays the same.
                while (nRead != 0)
                {
                    nRead = ungzip_stream.Read(buffer, 0, buffer.Length);
                    int nBufferSize = ungzip_buffer.Length;
                    Array.Resize(ref ungzip_buffer, nBufferSize + nRead);
                    Array.Copy(buffer, 0, ungzip_buffer, nBufferSize, nRead);
                }
            }
            // The text is decoded as UTF-8 and parsed into a map keyed by file name, and
            // MaxVersion receives the highest ver found in it.
            mABList = Updater.LoadUpdateList(System.Text.Encoding.UTF8.GetString(ungzip_buffer), out MaxVersion);
        }
    }

    /// <summary>
    /// 清空Object和AssetBundle的缓存
    /// </summary>
    public void Unload()
    {
        mObjs.Clear();
        mAssetBundles.Clear();
    }

    /// <summary>
    /// 返回AB列表的数量
    /// </summary>
    /// <returns>The count.</returns>
    public int Count()
    {
        return mABList.Count;
    }

    /// <summary>
    /// AB列表中是否已经存储名称为assetName的资源，Resource工程资源使用全路径名(如"Assets/Resources/Fonts/FZZJ-LSJW.TTF")
    /// </summary>
    /// <param name="assetName">Asset name.</param>
    public bool IsExist(string assetName)
    {
        // In debug mode without bundle testing, an asset exists if it loads from the project under
        // SOURCE_PATH. Otherwise the name must be listed and not marked deleted.
        if (Global.Instance.DebugMode && !Global.Instance.TestAssetBundle)
        {
            var assetPath = SOURCE_PATH + assetName;
            var TmpObj = UnityEngine.Resources.LoadAssetAtPath(assetPath, typeof(UnityEngine.Object));
            if (TmpObj == null)
                return false;
            return true;
        }

        return mABList.ContainsKey(assetName) && !mABList[assetName].deleted;
    }

    /// <summary>
    /// Groups non-deleted listed assets by bundle name, keeping only keys that, ignoring case,
    /// contain "txtedlua", end in ".txt" or start with "ui/". For example, "UI/Main.prefab" in
    /// bundle "ui" lands in ret["ui"].
    /// </summary>
    public Dictionary<string, List<string>> getAllPreDownloadBundle()
    {
        Dictionary<string, List<string>> ret = new Dictionary<string, List<string>>();

        foreach (var it in mABList)
        {
            if (it.Value.deleted)
                continue;

            if (it.Key.ToLower().Contains("txtedlua") || it.Key.ToLower().EndsWith(".txt") || it.Key.ToLower().StartsWith("ui/"))
            {
                List<string> lst;
                if (!ret.TryGetValue(it.Value.bundle, out lst))
                {
                    lst = new List<string>();
                    ret.Add(it.Value.bundle, lst);
                }
                lst.Add(it.Key);
            }
        }

        return ret;
    }

    public T LoadBundleBlocked<T>(string assetName) where T : UnityEngine.Object
    {
        // In debug builds, throws when assetName matches one of the bundle names that
        // getAllPreDownloadBundle returns as keys.
        if (UnityEngine.Debug.isDebugBuild)
        {
            Dictionary<string, List<string>> allPreDownloadBundle = getAllPreDownloadBundle();
            if (allPreDownloadBundle.ContainsKey(assetName))
            {
                throw new System.Exception("Cannot use LoadBundleBlocked for 'download when need' resource type. ");
            }
        }

        // Runs LoadBundle with synchronized set to true and steps it by hand with MoveNext, so all
        // the work happens inside this call. A yield of null just repeats the step.
        IEnumerator itr = LoadBundle<T>(assetName, false, true);
        while (itr != null && itr.MoveNext())
        {
            // A yielded WWW means a real download is needed, which cannot finish without frames
            // passing. The loop gives up and returns whatever is cached.
            if (itr.Current is WWW)
            {
                Debug.LogError("Cannot use LoadBundleBlocked for 'download when need' resource type, like prefab. ");
                // The abandoned coroutine took the download slot and this asset's marker.
                mSameLoading.Remove(assetName);
                mDownloading = string.Empty;
                break;
            }
            else if (itr.Current is WaitForEndOfFrame)
            {
                // A yielded WaitForEndOfFrame means another load holds the download slot or this
                // asset's marker. The loop stops, and GetObj may then return null.
                Debug.LogError("Check this bug");
                break;
            }
        }

        return GetObj<T>(assetName);
    }

    public T GetObj<T>(string assetName) where T : UnityEngine.Object
    {
        T Obj = null;
        // A cached object of another type gives null through the as cast.
        if (mObjs.ContainsKey(assetName))
        {
            Obj = mObjs.Get(assetName) as T;
        }
        return Obj;
    }

    public delegate void LoadBundleCallback<T>(T obj, object parm) where T : UnityEngine.Object;
    /// <summary>
    /// Always loads through Global.Instance.AssetBundleMgr rather than a given instance. It waits
    /// for the nested coroutine to end, then passes the cached object to cb with parm, or null if
    /// loading failed.
    /// </summary>
    public static IEnumerator LoadBundleThread<T>(string assetName, LoadBundleCallback<T> cb, object parm) where T : UnityEngine.Object 
    {
        yield return Global.Instance.StartCoroutine(Global.Instance.AssetBundleMgr.LoadBundle<T>(assetName, false));
        cb(Global.Instance.AssetBundleMgr.GetObj<T>(assetName), parm);
    }
    public void LoadBundleAndCallbackWhenComplete<T>(string assetName, LoadBundleCallback<T> cb, object parm) where T : UnityEngine.Object
    {
        Global.Instance.StartCoroutine(LoadBundleThread<T>(assetName, cb, parm));
    }

    /// <summary>
    /// 加载名为assetName的AB(AssetBundle或Resource)包，优先从Cache中获取，否则加入到异步加载队列
    /// </summary>
    /// <param name="justDownload">仅仅是现在下载，可能是为了后面使用</param>
    /// <param name="assetName">Asset name.</param>
    public IEnumerator LoadBundle<T>(string assetName, bool justDownload = false, bool synchronized = false) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(assetName))
        {
            Debug.LogError("LoadBundle(assetName) assetName cannot be null or empty!!!");
            yield break;
        }

        // 如果Cache中已经有这个AB包就Res return
        if (mObjs.ContainsKey(assetName))
        {
            yield break;
        }

        // 如果此AB包名字在AB列表中找不到，报错
        if (!(Global.Instance.DebugMode && !Global.Instance.TestAssetBundle))
        {
            // Outside debug mode, an unlisted or deleted name shows the relogin box and ends the
            // coroutine without touching DownloadOK.
            if (!mABList.ContainsKey(assetName)
                || mABList[assetName].deleted)
            {
                Debug.LogError("not found this asset in ablist:" + assetName);
                Global.Instance.ShowReloginMessageBox(Localization.Get("FileNotFoundErrorTitle"), string.Format(Localization.Get("ABListError"), assetName), "Again");
                yield break;
            }
        }

        // DownloadOK stays false from here until a bundle is ready or the debug path is taken.
        DownloadOK = false;

        UnityEngine.Object Obj = null;

        // 如果在工作机器上，我们直接用Resource机制访问工程中的资源，路径规则为：
        // "Assets/Resources/Fonts/FZZJ-LSJW.TTF" -> 绝对路径 -> SOURCE_PATH + assetName
        // "Effects/Prefeb/eff_skill_light" -> 绝对路径 -> SOURCE_PATH + assetName
        // "OatElement/Oat_House/OatHouse_03" -> 绝对路径 -> SOURCE_PATH + assetName
        if (Global.Instance.DebugMode && !Global.Instance.TestAssetBundle)
        {
            // In debug mode the flag is set before loading, so it is true even when the asset is
            // not found.
            DownloadOK=true;
            var assetPath = SOURCE_PATH + assetName;
            Obj = UnityEngine.Resources.LoadAssetAtPath(assetPath, typeof(T)) as T;

            if (Obj == null)
                Debug.LogError("Asset not found at path: " + assetPath);
            else
                mObjs.Add(assetName, Obj);

            yield break;
        }

        // 没有从工作目下找到是ProductionAB资源， 查找工作系统下的ab list
        // 从工作系统找到ProductionAB包的资源属性，使用指定路径加载ab资源，AB流程创建网址+"_"+设备名+".unity3d"
        Updater.ABUnit item = mABList[assetName];
        // The URL is the root, then the bundle name, then "_drd" and ".unity3d". A root "R/" and
        // bundle "ui" give "R/ui_drd.unity3d", so assets that share a bundle share one cache
        // entry.
        string url = mRootUri + item.bundle + "_" + mDeviceAbname + ".unity3d";
        
        // The checksum always comes from the crc32_drd column, matching the fixed device name.
        uint crc = item.crc32_drd;

        bool bIsNeedDownload = !mAssetBundles.ContainsKey(url);
        // Waits a frame at a time while this coroutine needs a download and another one holds the
        // download slot, or while the same asset is already loading.
        while  ((bIsNeedDownload && !String.IsNullOrEmpty(mDownloading)) 
            || mSameLoading.Contains(assetName))
        {
            yield return new WaitForEndOfFrame();
        }

        // Another coroutine may have loaded the asset during the wait.
        if (mObjs.ContainsKey(assetName))
            yield break;

        // Only a coroutine that must download claims the slot. One that reuses a cached bundle
        // leaves the slot free for others.
        if (bIsNeedDownload)
            mDownloading = url;

        mSameLoading.Add(assetName);

        if (!mAssetBundles.ContainsKey(url))
        {
            if (Caching.enabled)
            {
                while (!Caching.ready)
                {
                    /// 当版本（Global.Instance.VERSION）变化，或者区分code&data更新版本，需要使用Caching接口重新下载，有的平台使用的是非缓存机制
                    yield return null;
                }

                // With caching on, item.ver is the cache version, so raising ver in the list makes
                // the bundle download again. crc checks the downloaded data.
                Download = WWW.LoadFromCacheOrDownload(url, item.ver, crc);
            }
            else
            {
                Download = new WWW(url);
            }

            yield return Download;

            // Each failure path releases the asset marker and the download slot before ending, so
            // coroutines waiting at the loop above can go on.
            if (Download.error != null)
            {
                Debug.LogError(Download.error + " url:" + url);

                // This error clears the whole cache and asks for a new client instead of showing
                // the relogin box.
                if (Download.error.Contains("could not be loaded because it references scripts that are not compatible with the currently loaded ones"))
                {
                    Caching.CleanCache();
                    Login.ShowDownloadNewClientMsgbox("    ERR_CODE: SCRIPTS_NOT_COMPATIBLE");
                }
                else
                    Global.Instance.ShowReloginMessageBox(Localization.Get("DowloadFailedErrorTitle"), Download.error + "\n" + url, "Again");
                
                Download.Dispose();
                Download = null;

                mSameLoading.Remove(assetName);

                mDownloading = string.Empty;

                yield break;
            }

            // A download without an error can still hold no bundle, and this case is handled like
            // an error.
            var ab = Download.assetBundle;
            if (ab == null)
            {                
                Debug.LogError(Download.error + " url:" + url);
                Global.Instance.ShowReloginMessageBox(
                    Localization.Get("DowloadFailedErrorTitle"), 
                    Download.error + "\n" + url, 
                    "Again");
                
                Download.Dispose();
                Download = null;

                mSameLoading.Remove(assetName);

                mDownloading = string.Empty;

                yield break;
            }
            else
            {
                Debug.Log("Download OK:" + url);
            }
            
            // Adding may evict the least recently used bundle, which then goes through
            // onLRUBeforAssetBundleRemove.
            mAssetBundles.Add(url, ab);
            Download.Dispose();
            Download = null;
        }

        AssetBundle assetBundle = mAssetBundles.Get(url);
        DownloadOK = true;

        // With justDownload set, the bundle is only fetched and cached, and no asset is loaded
        // into mObjs.
        if (!justDownload)
        {
            if (synchronized)
            {
                // A null result is still cached under assetName, so later LoadBundle calls for it
                // end at the cache check.
                var abres = assetBundle.Load(assetName, typeof(T));
                if (abres == null)
                {
                    Debug.LogError("assetBundle.Load " + assetName + " is null, may be because you delete ab_xxx.updtlist before do update package, so the file version does not increase. try clean cache.");
                }
                mObjs.Add(assetName, abres);
            }
            else
            {
                // The asynchronous load yields until Unity finishes it, and its result is cached
                // the same way, null included.
                var abres = assetBundle.LoadAsync(assetName, typeof(T));
                yield return abres;
                if (abres.asset == null)
                {
                    Debug.LogError("assetBundle.Load " + assetName + " is null, may be because you delete ab_xxx.updtlist before do update package, so the file version does not increase. try clean cache.");
                }
                mObjs.Add(assetName, abres.asset);
            }
        }

        mSameLoading.Remove(assetName);

        // Clears the slot only if it still holds this URL, since a coroutine that reused a cached
        // bundle never claimed it.
        if (mDownloading == url)
            mDownloading = string.Empty;
    }
}
