// Stand-in for Unity's AssetBundleManager sample (namespace AssetBundles) and the game's additions to it (AssetData,
// AssetBundleOperationsLoaded): loads nothing from disk; each asset asked for is a blank placeholder made by the lazy
// scene (a prefab asked for by name is a scene-made GameObject of that name). Every load is done at once.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    [Serializable]
    public class AssetData
    {
        public string name;
        public string type;
        public AssetData(string name, string type) { this.name = name; this.type = type; }
    }

    /// <summary>A load that a coroutine can wait for; here every load is already done.</summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => !IsDone();
        public void Reset() { }
        public virtual bool IsDone() => true;
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly AssetData data;
        internal AssetBundleLoadAssetOperation(AssetData data) { this.data = data; }
        public T GetAsset<T>() where T : UnityEngine.Object => AssetBundleManager.Placeholder<T>(data?.name);
    }

    /// <summary>A whole bundle loaded for the assets listed; any asset of it is asked for by name.</summary>
    public class AssetBundleOperationsLoaded : AssetBundleLoadOperation
    {
        internal readonly string bundleName;
        internal AssetBundleOperationsLoaded(string bundleName) { this.bundleName = bundleName; }
        public T GetAsset<T>(string assetName) where T : UnityEngine.Object => AssetBundleManager.Placeholder<T>(assetName);
    }

    internal sealed class AssetBundleLoadManifestOperation : AssetBundleLoadOperation { }

    public static class AssetBundleManager
    {
        static readonly HashSet<string> loaded = new HashSet<string>();
        static string sourceURL;

        public static string[] ActiveVariants { get; set; } = new string[0];

        public static void SetSourceAssetBundleURL(string absolutePath) => sourceURL = absolutePath;

        public static AssetBundleLoadOperation Initialize() => new AssetBundleLoadManifestOperation();

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, AssetData assetData)
        {
            loaded.Add(assetBundleName);
            return new AssetBundleLoadAssetOperation(assetData);
        }

        public static AssetBundleOperationsLoaded LoadAssetBundleAsync(string assetBundleName, params AssetData[] assetsData)
        {
            loaded.Add(assetBundleName);
            return new AssetBundleOperationsLoaded(assetBundleName);
        }

        public static void UnloadAssetBundle(string assetBundleName) => loaded.Remove(assetBundleName);

        /// <summary>The blank placeholder for an asset: made by the lazy scene through Resources, named after the asset.</summary>
        internal static T Placeholder<T>(string name) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(name)) return null;
            return Resources.Load<T>(name);
        }
    }
}
