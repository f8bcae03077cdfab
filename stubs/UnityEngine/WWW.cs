// Stand-in for Unity's WWW and Caching. file:// URLs read the file at once; http:// URLs are
// fetched in the background, and the WWW is done when they arrive. Caching keeps bundles by url
// and version, and checks a non-zero crc against the CRC-32 of the bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Hashing;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient sHttp = new HttpClient();

        public readonly string url;
        private byte[] mBytes;
        private string mError;
        private volatile bool mDone;
        private Action<WWW> mOnDone;

        public WWW(string url) : this(url, null, null)
        {
        }

        private WWW(string url, Action<WWW> onDone, byte[] cached)
        {
            this.url = url;
            mOnDone = onDone;
            if (cached != null)
                Finish(cached, null);
            else if (url.StartsWith("file://"))
            {
                try
                {
                    Finish(File.ReadAllBytes(new Uri(url).LocalPath), null);
                }
                catch (Exception ex)
                {
                    Finish(null, ex.Message);
                }
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                sHttp.GetAsync(url).ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        Finish(null, t.Exception.GetBaseException().Message);
                    else if (!t.Result.IsSuccessStatusCode)
                        Finish(null, (int)t.Result.StatusCode + " " + t.Result.ReasonPhrase);
                    else
                        Finish(t.Result.Content.ReadAsByteArrayAsync().Result, null);
                });
            }
            else
                Finish(null, "Unsupported URL: " + url);
        }

        private void Finish(byte[] bytes, string error)
        {
            mBytes = bytes;
            mError = error;
            if (mOnDone != null)
                mOnDone(this);
            mDone = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            byte[] cached;
            if (Caching.sCache.TryGetValue(url + "#" + version, out cached))
                return new WWW(url, null, cached);
            return new WWW(url, www =>
            {
                if (www.mError != null)
                    return;
                if (crc != 0 && Crc32.HashToUInt32(www.mBytes) != crc)
                {
                    www.mError = "CRC Mismatch. Provided " + crc + ", calculated " + Crc32.HashToUInt32(www.mBytes) + " from data. Will not load AssetBundle '" + url + "'";
                    return;
                }
                AssetBundle bundle = AssetBundle.Read(Encoding.UTF8.GetString(www.mBytes));
                string missing = bundle == null ? null : bundle.MissingScript();
                if (missing != null)
                {
                    www.mError = "The AssetBundle '" + url + "' could not be loaded because it references scripts that are not compatible with the currently loaded ones (" + missing + "). Rebuild the AssetBundle to fix this or use BuildAssetBundleOptions.DisableWriteTypeTree.";
                    return;
                }
                Caching.sCache[url + "#" + version] = www.mBytes;
            }, null);
        }

        public bool isDone
        {
            get { return mDone; }
        }

        public string error
        {
            get { return mError; }
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }

        public AssetBundle assetBundle
        {
            get { return mBytes == null ? null : AssetBundle.Read(Encoding.UTF8.GetString(mBytes)); }
        }

        public void Dispose()
        {
        }
    }

    public static class Caching
    {
        internal static readonly Dictionary<string, byte[]> sCache = new Dictionary<string, byte[]>();

        public static bool enabled = true;

        /// <summary>
        /// Always true in this stub, whereas in Unity it stays false until the cache system has
        /// finished starting up.
        /// </summary>
        public static bool ready
        {
            get { return true; }
        }

        /// <summary>
        /// This stub always clears and returns true; Unity returns false when cached files are in
        /// use.
        /// </summary>
        public static bool CleanCache()
        {
            sCache.Clear();
            return true;
        }
    }
}
