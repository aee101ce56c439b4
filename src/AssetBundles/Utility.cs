/*
 * Maps the running player platform to the folder name used for asset bundle paths, and holds two
 * shared name constants; GetPlatformName reads Application.platform and passes it to the private
 * switch.
 */
using UnityEngine;

namespace AssetBundles
{
    public class Utility
    {
        public const string AssetBundlesOutputPath = "AssetBundles";
        public const string AssetBundlesGameObjectName = "AssetBundleManager";

        public static string GetPlatformName ( )
        {
            return GetPlatformForAssetBundles ( Application.platform );
        }

        private static string GetPlatformForAssetBundles ( RuntimePlatform platform )
        {
            switch ( platform )
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Any platform not listed, such as an editor platform, yields null, so callers
                // building a path must handle a null name.
                default:
                    return null;
            }
        }
    }
}
