// Stands in for the AssetBundleManager of Unity's AssetBundle Manager sample (namespace AssetBundles) with the
// project's additions (isAnyDownloadInProgress, clearAll, getUpdateStatus, getTotalAssetCount). There is no
// bundle server: asset A of bundle B is Resources.Load<T>("B/A"). Each operation takes one frame.
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadOperation : IEnumerator
    {
        bool mDone;
        public object Current { get { return null; } }
        public bool MoveNext() { if (mDone) return false; mDone = true; return true; }
        public void Reset() { }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly string mPath;
        internal AssetBundleLoadAssetOperation(string path) { mPath = path; }
        public T GetAsset<T>() where T : UnityEngine.Object { return Resources.Load<T>(mPath); }
    }

    public static class AssetBundleManager
    {
        static int sLoaded; // assets loaded since clearAll; each load completes within its operation

        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        public static void SetSourceAssetBundleURL(string absolutePath) { } // bundles resolve to Resources, not to a URL

        public static AssetBundleLoadOperation Initialize()
        {
            if (AssetBundleManifestObject == null) AssetBundleManifestObject = new AssetBundleManifest();
            return new AssetBundleLoadOperation();
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            sLoaded++;
            return new AssetBundleLoadAssetOperation(assetBundleName + "/" + assetName);
        }

        public static bool isAnyDownloadInProgress() { return false; }
        public static void clearAll() { sLoaded = 0; }
        public static int getUpdateStatus() { return sLoaded; }
        public static int getTotalAssetCount() { return sLoaded; }
    }
}
