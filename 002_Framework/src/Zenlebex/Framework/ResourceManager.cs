/*
 * Static access point for assets and pooled instances. Start waits for ConfigManager and picks
 * Resources-folder or bundle mode from ConfigManager.ResourceMode. In bundle mode it also builds
 * _bundleMap and _typeMap from DownloadManager's bundle list before raising IsReady. GetAsset and
 * GetAssetAsync first look in a shared ResourceStore, keyed by bundle name plus asset name, and
 * otherwise load the asset and cache it. Only the async path reads bundles; GetAsset always loads
 * from Resources. Spawn registers a missing prefab with the pool named after its PoolType and then
 * spawns from that pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using PathologicalGames;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    public class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// Chosen once in Start from ConfigManager.ResourceMode: 0 selects LoadFromResource, and
        /// any other value selects LoadFromDownloadManager.
        /// </summary>
        public enum DataResourceSetting
        {
            LoadFromResource,
            LoadFromDownloadManager
        }

        /// <summary>
        /// In GetAssetAsync the flag is true exactly when the object is non-null.
        /// </summary>
        public delegate void DownloadCallback(bool isSucceed, UnityEngine.Object downloadedObj);

        private static DataResourceSetting _dataResourceSetting = DataResourceSetting.LoadFromResource;
        /// <summary>
        /// Folder prefix that LoadFromResource tries first. It is also split off bundle asset paths
        /// when keys are trimmed and matched.
        /// </summary>
        private static string _ABDir = "ResourcesAB/";

        public static string ABDir
        {
            get
            {
                return _ABDir;
            }
        }

        public static DataResourceSetting ResourceSetting
        {
            get
            {
                return _dataResourceSetting;
            }
        }

        /// <summary>
        /// bundleMap[resourcePath] = bundleName
        /// resourcePath is the same as parameter resPath in function @Load
        /// bundleName is the same as the path in bundleMap
        /// </summary>
        private static Dictionary<string, string> _bundleMap = null;
        /// <summary>
        /// typeMap[resourcePath] = type
        /// resourcePath is the same as parameter resPath in function @Load
        /// type is the same as parameter rType in function @Load
        /// </summary>
        private static Dictionary<string, Type> _typeMap = null;

        /// <summary>
        /// Set at the end of Start in both modes. Until then GetBundleName and GetAssetType return
        /// null, and bundle-mode ResourceItem.Load stops with an error.
        /// </summary>
        private static bool _bundleMapValid = false;

        private static bool _isReady = false;

        /// <summary>
        /// Created at the start of Start. While it is null, GetAsset and GetAssetAsync return null
        /// with a debug log, and the store-clearing and push methods need it to exist.
        /// </summary>
        private static ResourceStore _store = null;

        /// <summary>
        /// Cache of loaded objects with one dictionary per ResourceStoreType. Because the table is
        /// static, every ResourceStore instance shares the same contents.
        /// </summary>
        private class ResourceStore
        {
            // (_resourceTable[ResourceStoreType.StoreForPermanent])[ResourceManager.GetkeyInResourceStore(resPath)] = Obj
            // (_resourceTable[ResourceStoreType.StoreForScene])[ResourceManager.GetkeyInResourceStore(resPath)] = Obj
            private static Dictionary<ResourceStoreType, Dictionary<string, UnityEngine.Object>> _resourceTable = new Dictionary<ResourceStoreType,Dictionary<string,UnityEngine.Object>>()
            {
                { ResourceStoreType.StoreForPermanent, new Dictionary<string,UnityEngine.Object>() },
                { ResourceStoreType.StoreForScene, new Dictionary<string, UnityEngine.Object>() },
                { ResourceStoreType.StoreForStage, new Dictionary<string, UnityEngine.Object>() }
            };

            public void ClearAll()
            {
                // Swaps in a fresh table with three empty dictionaries instead of clearing each
                // existing one.
                _resourceTable = new Dictionary<ResourceStoreType, Dictionary<string, UnityEngine.Object>>()
                {
                    { ResourceStoreType.StoreForPermanent, new Dictionary<string,UnityEngine.Object>() },
                    { ResourceStoreType.StoreForScene, new Dictionary<string, UnityEngine.Object>() },
                    { ResourceStoreType.StoreForStage, new Dictionary<string, UnityEngine.Object>() }
                };
            }

            public void Clear(ResourceStoreType rsType)
            {
                _resourceTable[rsType].Clear();
            }

            public void Push(ResourceStoreType storeType, string assetKey, UnityEngine.Object obj)
            {
                // First write wins: pushing a key that already exists keeps the earlier object and
                // ignores the new one.
                if (!_resourceTable[storeType].ContainsKey(assetKey))
                {
                    _resourceTable[storeType].Add(assetKey, obj);
                }
            }

            /// <summary>
            /// The overloads without a store type read and write the scene store.
            /// </summary>
            public void Push(string assetKey, UnityEngine.Object obj)
            {
                Push(ResourceStoreType.StoreForScene, assetKey, obj);
            }

            /// <summary>
            /// A missing key gives null, which callers treat as a cache miss.
            /// </summary>
            public UnityEngine.Object Get(ResourceStoreType type, string assetKey)
            {
                if (_resourceTable[type].ContainsKey(assetKey))
                {
                    return _resourceTable[type][assetKey];
                }

                return null;
            }

            public UnityEngine.Object Get(string assetKey)
            {
                return Get(ResourceStoreType.StoreForScene, assetKey);
            }
        }

        /// <summary>
        /// This class loads target resource either in Resource folder or bundles, depends on which way is used
        /// </summary>
        private class ResourceItem
        {
            private UnityEngine.Object _resObj = null;

            public ResourceItem()
            {
            }

            public UnityEngine.Object ResObj
            {
                get
                {
                    return _resObj;
                }
            }

            /// <summary>
            /// If ResourceSetting is "LoadFromResource"
            /// LoadFromResource() is used to load [resourcePath] from Resource folder
            /// 
            /// If ResourceSetting is "LoadFromDownloadManager"
            /// Find [resourcePath] in [_bundleMap] for [bundleName],
            /// Read [bundleName] from AssetBundleManager. If the [bundleName] is not in AssetBundleManager,
            /// download it,
            /// load [resourcePath] object from [bundleName], and all resources in [bundleName] should be preloaded into ResourceStore.
            /// If [resourcePath] is not loaded in the above way, then load [resourcePath] from Resource folder
            /// </summary>
            /// <param name="resourcePath">Resource path of target resource, different for different ResourceSetting</param>
            /// <param name="type">The type of assetInBundle, set it to NULL if load meta resource, other wise must set it right</param>
            /// <returns></returns>
            public IEnumerator Load(string resourcePath, Type type)
            {
                // In Resource mode this branch finishes without ever yielding.
                if (ResourceSetting == DataResourceSetting.LoadFromResource)
                {
                    _resObj = LoadFromResource(resourcePath, type);
                }
                else
                {
                    if (!_bundleMapValid)
                    {
                        CommonLogger.Error("[ResourceItem.Load] BundleMap is not ready.");
                        // Leaves ResObj null and does not try the Resources fallback below.
                        yield break;
                    }

                    string bundleName = GetBundleName(resourcePath);
                    // A null bundle name means no _bundleMap key matches the path.
                    if (bundleName != null)
                    {
                        // Runs DownloadManager's WaitDownload on the ResourceManager singleton and
                        // waits for it to end; the WWW's error is checked afterwards.
                        yield return Singleton<ResourceManager>.Instance.StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));

                        WWW bundleWWW = DownloadManager.Instance.GetWWW(bundleName);

                        if (bundleWWW.error != null)
                        {
                            CommonLogger.Error("[ResourceItem.Load] " + bundleName + " download failed, error message: " + bundleWWW.error);
                        }
                        else
                        {
                            // The asset is looked up by its last path segment, e.g.
                            // "Prefabs/phb/5" as "5", with its type taken from _typeMap.
                            string assetName = GetAssetName(resourcePath);
                            Type assetType = GetAssetType(resourcePath);

                            if (bundleWWW.assetBundle == null)
                            {
                                CommonLogger.Error("[ResourceItem.Load] " + bundleName + " has no bundle");
                            }
                            else if (!bundleWWW.assetBundle.Contains(assetName))
                            {
                                CommonLogger.Error("[ResourceManager.Load] Cannot find asset [" + assetName + "] in bundle [" + bundleName + "]");
                            }
                            else
                            {
                                _resObj = bundleWWW.assetBundle.Load(assetName, assetType);

                                // Besides the requested asset, every asset of the bundle goes into
                                // the permanent store, whatever store the caller of GetAssetAsync
                                // asked for.
                                PushAssetsToStore(bundleName, bundleWWW, ResourceStoreType.StoreForPermanent);

                                // Unload(false) frees the bundle but keeps the objects already
                                // loaded from it, so _resObj and the stored assets stay usable;
                                // the WWW is released next.
                                bundleWWW.assetBundle.Unload(false);
                                DownloadManager.Instance.DisposeWWW(bundleName);
                            }
                        }
                    }
                    else
                    {
                        CommonLogger.Error("[ResourceItem.Load] Asset " + resourcePath + " is not in any bundle.");
                    }

                    // A failure in bundle mode, such as an unmapped path, a download error or a
                    // missing asset, falls back to the Resources folder.
                    if (_resObj == null)
                    {
                        _resObj = LoadFromResource(resourcePath, type);
                    }
                }
            }
        }

        private IEnumerator Start()
        {
            // The store exists before the waits begin, so store calls work before IsReady. The
            // mode and the maps are set only after ConfigManager is initialised.
            _store = new ResourceStore();
            while (!ConfigManager.IsInit)
            {
                yield return null;
            }

            _dataResourceSetting = ConfigManager.ResourceMode == 0 ? DataResourceSetting.LoadFromResource : DataResourceSetting.LoadFromDownloadManager;
            if (_dataResourceSetting == DataResourceSetting.LoadFromDownloadManager)
            {
                // Bundle mode also waits for DownloadManager's configuration, since BuiltBundles
                // is read right after.
                while (!DownloadManager.Instance.ConfigLoaded)
                {
                    yield return null;
                }

                // Init map from resourcePath to bundle database and the map from resourcePath to the type of the resource
                _bundleMap = new Dictionary<string, string>();
                _typeMap = new Dictionary<string, Type>();

                BundleData[] bDatas = DownloadManager.Instance.BuiltBundles;
                BundleData bData = null;
                for (int i = 0; i < bDatas.Length; i++)
                {
                    bData = bDatas[i];
                    if (bData.sceneBundle)
                    {
                        // Scene bundles map the bare file name to the bundle, with type
                        // UnityEngine.Object. For example, "Assets/Scenes/Login.unity" becomes
                        // "Login".
                        foreach (string path in bData.includs)
                        {
                            string resPath = path;
                            resPath = resPath.Substring(resPath.LastIndexOf("/") + 1);
                            resPath = resPath.Substring(0, resPath.LastIndexOf("."));
                            _bundleMap.Add(resPath, bData.name);
                            _typeMap.Add(resPath, typeof(UnityEngine.Object));
                        }
                    }
                    else
                    {
                        for (int j = 0; j < bData.includs.Count; j++)
                        {
                            string assetPath = bData.includs[j];
                            // In this branch resPath only feeds the log messages below; the maps
                            // use the untrimmed assetPath.
                            string resPath = assetPath;

                            // Replace ResourceAB/IMAGE/Chapter_Reward.png
                            // with    IMAGE/Chapter_Reward.png
                            if (resPath.Contains(_ABDir))
                            {
                                resPath = resPath.Substring(resPath.LastIndexOf(_ABDir) + _ABDir.Length);
                            }

                            // Replace IMAGE/Chapter_Reward.png
                            // with    IMAGE/Chapter_Reward
                            if (resPath.Contains("."))
                            {
                                resPath = resPath.Substring(0, resPath.LastIndexOf("."));
                            }

                            // To get asset type for bundle loading
                            string extName = assetPath.Substring(assetPath.LastIndexOf(".") + 1);
                            Type type;
                            // The extension checks are case-sensitive. "prefab" and "FBX" map to
                            // GameObject, and "xml" and "TXT" map to TextAsset. Values such as
                            // "fbx", "txt" or "png" become UnityEngine.Object.
                            if (extName == "prefab" || extName == "FBX")
                            {
                                type = typeof(GameObject);
                            }
                            else if (extName == "xml" || extName == "TXT")
                            {
                                type = typeof(TextAsset);
                            }
                            else
                            {
                                type = typeof(UnityEngine.Object);
                            }

                            // Both maps are keyed by the full asset path, not the trimmed resPath.
                            // GetBundleName and GetAssetType find entries by matching the end of
                            // it.
                            string fullpath = assetPath;
                            // Content can be overwrite.
                            if (_typeMap.ContainsKey(fullpath))
                            {
                                // When a path appears in more than one bundle, the first bundle
                                // keeps the entry. A later entry with a different type is logged
                                // as an error, and one with the same type only at debug level.
                                if (type != _typeMap[fullpath])
                                {
                                    CommonLogger.Error("[ResourceManager.Start] " + resPath + " has different type resource with same name in bundle " + GetBundleName(resPath));
                                }
                                else
                                {
                                    CommonLogger.Debug("[ResourceManager.Start] " + resPath + " has been add to map twice.");
                                }
                            }
                            else if (_bundleMap.ContainsKey(fullpath))
                            {
                                CommonLogger.Error("[ResourceManager.Start] " + resPath + " is not in type map, but in bundle map. This should not happen!.");
                            }
                            else
                            {
                                _typeMap.Add(fullpath, type);
                                _bundleMap.Add(fullpath, bData.name);
                            }
                        }
                    }
                }
            }
            // Reached in Resource mode too, where both maps stay null; GetBundleName and
            // GetAssetType read the maps only on their bundle-mode paths.
            _bundleMapValid = true;
            _isReady = true;
        }

        public static bool IsReady
        {
            get
            {
                return _isReady;
            }
        }

        /// <summary>
        /// For the UI pool, a path without "Prefabs/" gets the UI prefab folder in front, e.g.
        /// "Login/Panel" becomes "Prefabs/UIPrefab/Login/Panel". All other paths pass through
        /// unchanged.
        /// </summary>
        public static string GetResourcePath(PoolType poolType, string path)
        {
            string resPath = path;
            if (poolType == PoolType.UI && !path.Contains("Prefabs/"))
            {
                resPath = "Prefabs/UIPrefab/" + path;
            }
            else
            {
                resPath = path;
            }
            return resPath;
        }

        #region Resource API
        /// <summary>
        /// Should be called when trying to either get meta resource or non meta resource 
        /// but not sure which asset is target resource
        /// </summary>
        /// <param name="resPath">Resource path(without file extension) of target resource,
        /// is different for different ResourceSetting</param>
        /// <returns></returns>
        public static UnityEngine.Object GetAsset(string resoucePath, Type type, ResourceStoreType resStoreType)
        {
            if (_store == null)
            {
                CommonLogger.Debug("[ResourceManager.GetAsset] ResourceManager is not initialized");
                return null;
            }

            // Try to get asset from store
            UnityEngine.Object obj = _store.Get(resStoreType, GetkeyInResourceStore(resoucePath));
            if (obj != null)
            {
                return obj;
            }

            // If [obj] is not in store, then load the asset and save it to store
            obj = Load(resoucePath, type);
            // Load reads only the Resources folder, in either mode. Bundle contents reach this
            // method only through the store, for example after GetAssetAsync or
            // LoadAllAssetsInBundle has filled it.
            if (obj != null)
            {
                _store.Push(resStoreType, GetkeyInResourceStore(resoucePath), obj);
            }
            else
            {
                // Misses are logged only for the permanent store. In bundle mode, paths containing
                // "UIPrefab" are not logged at all.
                if (resStoreType == ResourceStoreType.StoreForPermanent)
                {
                    if (ResourceSetting == DataResourceSetting.LoadFromResource)
                    {
                        CommonLogger.Warn("[ResourceManager.GetAsset] Cannot find " + resoucePath + ", resStoreType = " + resStoreType.ToString());
                    }
                    else
                    {
                        if (!resoucePath.Contains("UIPrefab"))
                        {
                            CommonLogger.Error("[ResourceManager.GetAsset] Cannot find " + resoucePath + ", resStoreType = " + resStoreType.ToString());
                        }
                    }
                }
            }

            return obj;
        }

        public static UnityEngine.Object GetAsset(string resoucePath, Type type)
        {
            UnityEngine.Object obj = null;
            // Tries the store types in enum declaration order, but every miss also attempts a
            // load. So a successful load is cached in the first store type and returned at once.
            // An object cached only in a later store is reached only if loading fails for each
            // earlier type.
            foreach (ResourceStoreType rsType in Enum.GetValues(typeof(ResourceStoreType)))
            {
                obj = GetAsset(resoucePath, type, rsType);
                if (obj != null)
                {
                    break;
                }
            }
            return obj;
        }

        /// <summary>
        /// Coroutine form of GetAsset that can read bundles through ResourceItem. It must be run as
        /// a coroutine, and its result arrives only through the callback.
        /// </summary>
        public static IEnumerator GetAssetAsync(string resoucePath, Type type, ResourceStoreType storeType, DownloadCallback callBack)
        {
            if (_store == null)
            {
                CommonLogger.Debug("[ResourceManager.GetAssetAsync] ResourceManager is not initialized");
                if (callBack != null)
                {
                    callBack(false, null);
                }
                yield break;
            }

            // Try to get asset from store
            UnityEngine.Object asset = _store.Get(storeType, GetkeyInResourceStore(resoucePath));
            // With a callback, a cache hit reports (true, asset) and no load happens.
            if (asset != null && callBack != null)
            {
                callBack(true, asset);
                yield break;
            }

            // A fresh ResourceItem per call holds only this load's result; caching is done by the
            // store below.
            ResourceItem rsItem = new ResourceItem();
            yield return rsItem.Load(resoucePath, type);

            asset = rsItem.ResObj;
            // Success means a non-null object. The asset is cached before the callback gets (true,
            // asset); otherwise the callback gets (false, null).
            bool isSucceed = (asset == null) ? false : true;
            if (isSucceed)
            {
                _store.Push(storeType, GetkeyInResourceStore(resoucePath), asset);
            }

            if (callBack != null)
            {
                callBack(isSucceed, asset);
            }
        }
        #endregion

        #region Pool API
        public static GameObject Spawn(PoolType poolType, string resoucePath, Transform parent, Vector3 pos, Quaternion rot)
        {
            // Pool entries are checked and spawned by the last path segment only, so two paths
            // ending in the same name resolve to the same pool entry.
            string assetName = GetAssetName(resoucePath);

            // Needs the pool named after poolType to exist already, as InitPools creates it; the
            // lookup uses the enum name.
            if (!PoolManager.Pools[poolType.ToString()].prefabs.ContainsKey(assetName))
            {
                GameObject prefab = GetAsset(GetResourcePath(poolType, resoucePath), typeof(GameObject)) as GameObject;

                if (prefab == null)
                {
                    // If we cannot find asset [resoucePath, typeof(GameObject)], do not push it into pool
                    return null;
                }

                // A missing prefab is registered with a preload amount of 1 before the first spawn
                // from it.
                PushPrefabToPool(poolType, prefab, 1);
            }

            Transform instance = PoolManager.Pools[poolType.ToString()].Spawn(assetName, pos, rot, parent);

            return instance == null ? null : instance.gameObject;
        }

        public static GameObject Spawn(PoolType poolType, string resoucePath, Transform parent)
        {
            return Spawn(poolType, resoucePath, parent, Vector3.zero, Quaternion.identity);
        }

        public static GameObject Spawn(PoolType poolType, string resoucePath)
        {
            return Spawn(poolType, resoucePath, null);
        }

        public static GameObject Spawn(string resoucePath)
        {
            return Spawn(PoolType.Default, resoucePath);
        }

        public static void Despawn(PoolType poolType, GameObject obj)
        {
            if (PoolManager.Pools.ContainsKey(poolType.ToString()))
            {
                // Returns the instance to its pool and parents it under the pool's transform. An
                // unknown pool is only logged.
                PoolManager.Pools[poolType.ToString()].Despawn(obj.transform, PoolManager.Pools[poolType.ToString()].transform);
            }
            else
            {
                CommonLogger.Debug("[ResourceManager.Despawn] Pool [" + poolType.ToString() + "] is not exist");
            }
        }

        public static void Despawn(GameObject instance)
        {
            // Uses the default pool and despawns without the parent argument or a pool existence
            // check.
            PoolManager.Pools[PoolType.Default.ToString()].Despawn(instance.transform);
        }
        #endregion

        #region FlowControl
        public static IEnumerator LoadAllAssetsInBundle(string bundleName, ResourceStoreType rsType)
        {
            // Does nothing in Resource mode, where there are no bundles to read.
            if (_dataResourceSetting == DataResourceSetting.LoadFromDownloadManager)
            {
                yield return Singleton<ResourceManager>.Instance.StartCoroutine(DownloadManager.Instance.WaitDownload(bundleName));

                ResourceManager.PushAssetsToStore(bundleName, rsType);
            }
        }


        public static void PushAssetsToStore(string bundleName, ResourceStoreType rsType)
        {
            Shader.WarmupAllShaders();

            List<string> bundleNames = DownloadManager.Instance.getDependList(bundleName);
            // The requested bundle is added after its dependencies, so the dependencies are pushed
            // first.
            bundleNames.Add(bundleName);
            foreach (string bName in bundleNames)
            {
                WWW bundleWWW = DownloadManager.Instance.GetWWW(bName);
                // Bundles with no WWW are skipped silently, and failed downloads are logged and
                // skipped; neither is retried.
                if (bundleWWW == null)
                {
                    continue;
                }
                else if (bundleWWW.error != null)
                {
                    CommonLogger.Error("[ResourceManager.LoadAllAssetsInBundle] " + bName + " download failed, error message: " + bundleWWW.error);
                    continue;
                }

                ResourceManager.PushAssetsToStore(bName, bundleWWW, rsType);

                bundleWWW.assetBundle.Unload(false);
                DownloadManager.Instance.DisposeWWW(bName);
            }
        }

        public static void PushAssetsToStore(string bundleName, WWW bundleWWW, ResourceStoreType rsType)
        {
            // Load model fbx
            UnityEngine.Object[] arrObj = bundleWWW.assetBundle.LoadAll(typeof(GameObject));
            // GameObjects are pushed before the general LoadAll pass. Since Push keeps the first
            // object per key, a prefab wins over another asset with the same name. For example,
            // key "ui/Btn" holds the prefab rather than a texture named "Btn".
            foreach (UnityEngine.Object obj in arrObj)
            {
                if (obj != null)
                {
                    // Keys have the form bundle name, "/", object name (AltDirectorySeparatorChar
                    // is "/"), matching what GetkeyInResourceStore builds in bundle mode.
                    _store.Push(rsType,
                        bundleName + Path.AltDirectorySeparatorChar + obj.name, obj);
                }
            }

            // Load other
            arrObj = bundleWWW.assetBundle.LoadAll();
            foreach (UnityEngine.Object obj in arrObj)
            {
                if (obj != null)
                {
                    _store.Push(rsType,
                        bundleName + Path.AltDirectorySeparatorChar + obj.name, obj);
                }
            }
        }

        public static void DownloadSceneBundle(string sceneName)
        {
            // Only bundle mode starts a download; GetSceneBundleWWW likewise returns null in
            // Resource mode.
            if (_dataResourceSetting == DataResourceSetting.LoadFromDownloadManager)
            {
                DownloadManager.Instance.StartDownload(sceneName);
            }
        }

        public static WWW GetSceneBundleWWW(string sceneName)
        {
            if (_dataResourceSetting == DataResourceSetting.LoadFromDownloadManager)
            {
                return DownloadManager.Instance.GetWWW(sceneName);
            }

            return null;
        }

        public static void ResetResourceStore()
        {
            // Empties all three stores at once, while ClearResourceStore empties a single one.
            _store.ClearAll();
        }

        public static void ClearResourceStore(ResourceStoreType rsType)
        {
            _store.Clear(rsType);
        }
        #endregion

        #region PoolManage
        public static void PushPrefabToPool(PoolType poolType, GameObject prefab, int amount)
        {
            if (prefab == null)
            {
                return;
            }

            // A new PrefabPool is built on every call. Spawn and CheckPrefabInPool call this only
            // after finding the asset name missing from the pool's prefabs.
            PrefabPool prefabPool = new PrefabPool(prefab.transform);
            prefabPool.preloadAmount = amount;
            if (PoolManager.Pools.ContainsKey(poolType.ToString()))
            {
                PoolManager.Pools[poolType.ToString()].CreatePrefabPool(prefabPool);
            }
            else
            {
                CommonLogger.Debug("[ResourceManager.PushPrefabToPool] Pool [" + poolType.ToString() + "] is not exist");
            }
        }

        public static void InitPools()
        {
            // Creates only the missing pools, so calling this after each scene switch leaves
            // existing pools in place.
            foreach (string typeName in Enum.GetNames(typeof(PoolType)))
            {
                if (!PoolManager.Pools.ContainsKey(typeName))
                {
                    if (typeName == PoolType.UI.ToString())
                    {
                        PoolManager.Pools.Create(typeName, false);
                    }
                    else
                    {
                        PoolManager.Pools.Create(typeName, true);
                    }
                }
            }
        }

        public static void DestroyPool(PoolType poolType)
        {
            PoolManager.Pools.Destroy(poolType.ToString());
        }

        public static void DespawnPool(PoolType poolType)
        {
            if (PoolManager.Pools.ContainsKey(poolType.ToString()))
            {
                PoolManager.Pools[poolType.ToString()].DespawnAll();
            }
        }

        public static void DespawnPools()
        {
            foreach (PoolType poolType in Enum.GetValues(typeof(PoolType)))
            {
                // Player and UI instances stay out across scene releases, while every other pool
                // has all its instances despawned.
                if (poolType == PoolType.Player || poolType == PoolType.UI)
                {
                    continue;
                }

                DespawnPool(poolType);
            }
        }

        /// <summary>
        /// Performs the same registration as Spawn, but loads with a null type and accepts the
        /// result only if it is a GameObject. True means the prefab is in the pool now.
        /// </summary>
        private static bool CheckPrefabInPool(PoolType poolType, string resPath)
        {
            string assetName = GetAssetName(resPath);
            if (!PoolManager.Pools.ContainsKey(poolType.ToString()))
            {
                CommonLogger.Debug("[ResourceManager.CheckPrefabInPool] Pool [" + poolType.ToString() + "] is not exist");
                return false;
            }

            if (!PoolManager.Pools[poolType.ToString()].prefabs.ContainsKey(assetName))
            {
                UnityEngine.Object prefabObj = GetAsset(GetResourcePath(poolType, resPath), null);
                if (prefabObj != null && prefabObj is GameObject)
                {
                    PushPrefabToPool(poolType, (GameObject)prefabObj, 1);
                }
                else
                {
                    CommonLogger.Debug("[ResourceManager.CheckPrefabInPool] Prefab [" + assetName + "] is not in pool [" + poolType.ToString() + "]");
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Returns the text after the last "/", e.g. "Prefabs/phb/5" gives "5"; a path without "/"
        /// is returned unchanged.
        /// </summary>
        private static string GetAssetName(string resourcePath)
        {
            if (!resourcePath.Contains("/"))
            {
                return resourcePath;
            }

            string assetName = resourcePath;
            int lastIndex = assetName.LastIndexOf("/") + 1;
            assetName = assetName.Substring(lastIndex);

            return assetName;
        }

        /// <summary>
        /// In Resource mode this returns the last path segment, which is the same as GetAssetName,
        /// and an empty string when there is no "/". In bundle mode it returns null until the map
        /// is ready, and otherwise the first map key whose path ends with the trimmed path.
        /// </summary>
        private static string GetBundleName(string resourcePath)
        {
            if (ResourceSetting == DataResourceSetting.LoadFromResource)
            {
                if (!resourcePath.Contains("/"))
                {
                    return string.Empty;
                }

                string[] tmp = resourcePath.Split('/');
                return tmp[tmp.Length - 1];
            }
            else
            {
                if (!_bundleMapValid)
                {
                    return null;
                }

                string _resoucePath = resourcePath;
                // Keeps only what follows the last "Resources/" or ResourcesAB/ prefix. Dictionary
                // order decides which key wins if several match it.
                string[] tmp = _resoucePath.Split(new string[] { "Resources/", _ABDir }, StringSplitOptions.None);
                _resoucePath = tmp[tmp.Length - 1];
                // For example, "Assets/ResourcesAB/IMAGE/Chapter_Reward" is trimmed to
                // "IMAGE/Chapter_Reward" and matches the key
                // "Assets/ResourcesAB/IMAGE/Chapter_Reward.png".
                foreach (string item in _bundleMap.Keys)
                {
                    if (IsAssetKeyMatch(item, _resoucePath))
                    {
                        return _bundleMap[item];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// In Resource mode any path containing "/" counts as being in a bundle, because
        /// GetBundleName then returns its last segment.
        /// </summary>
        public bool IsResourceInBundle(string resourcePath)
        {
            return !string.IsNullOrEmpty(GetBundleName(resourcePath));
        }

        /// <summary>
        /// In Resource mode "Prefabs/phb/5" gives "5/5" and "Hero" gives "/Hero". In bundle mode an
        /// unmapped path has a null bundle name, which concatenates as empty, giving "/" plus the
        /// asset name.
        /// </summary>
        private static string GetkeyInResourceStore(string resourcePath)
        {
            return GetBundleName(resourcePath) + "/" + GetAssetName(resourcePath);
        }

        /// <summary>
        /// Trims the path the same way GetBundleName does and returns the type of the first
        /// matching _typeMap key. It returns null if the map is not ready or no key matches.
        /// </summary>
        private static Type GetAssetType(string resourcePath)
        {
            if (!_bundleMapValid)
            {
                return null;
            }

            string tPath = resourcePath;
            string[] tmp = tPath.Split(new string[] { "Resources/", _ABDir }, StringSplitOptions.None);
            tPath = tmp[tmp.Length - 1];
            foreach (string item in _typeMap.Keys)
            {
                if (IsAssetKeyMatch(item, tPath))
                {
                    return _typeMap[item];
                }
            }

            return null;
        }

        private static bool IsAssetKeyMatch(string key, string path)
        {
            string keyPath = key;
            // The extension is stripped only when the last "." comes after the last "/", so a dot
            // in a folder name is left alone.
            int dot = keyPath.LastIndexOf(".");
            if (dot > keyPath.LastIndexOf("/"))
            {
                keyPath = keyPath.Substring(0, dot);
            }

            // A match is the whole key, with or without its extension, or a tail of it that starts
            // right after a "/". For example, "IMAGE/Chapter_Reward" matches
            // "Assets/ResourcesAB/IMAGE/Chapter_Reward.png", but "Reward" does not, since no "/"
            // precedes it. Comparisons are ordinal.
            return key == path || keyPath == path
                || keyPath.EndsWith("/" + path, StringComparison.Ordinal)
                || key.EndsWith("/" + path, StringComparison.Ordinal);
        }

        private static UnityEngine.Object Load(string resourcePath, Type type)
        {
            UnityEngine.Object obj = null;
            obj = LoadFromResource(resourcePath, type);
            return obj;
        }

        /// <summary>
        /// Only used under Resource folder.
        /// Load resource file by resource file type if it is static type file under Resource folder
        /// or by @rType if it is meta file.
        /// Currently Supported Resource Type is
        /// TextAsset, GameObject, AudioClip, Image
        /// </summary>
        /// <param name="resourcePath">If this file is static type file, path is like "Table/abc",
        /// other wise path is like "Prefabs/phb/5"</param>
        /// <param name="type">Set it to NULL if load meta resource, other wise must set it right</param>
        /// <returns></returns>
        private static UnityEngine.Object LoadFromResource(string resourcePath, Type type)
        {
            // For example, "IMAGE/Chapter_Reward" is tried first as
            // "ResourcesAB/IMAGE/Chapter_Reward" and then as "IMAGE/Chapter_Reward". A null type
            // loads without a type filter.
            string fullPath = _ABDir + resourcePath;
            UnityEngine.Object result = null;
            if (null == type)
            {
                result = Resources.Load(fullPath);
                if (result == null)
                {
                    result = Resources.Load(resourcePath);
                }
            }
            else
            {
                result = Resources.Load(fullPath, type);
                if (result == null)
                {
                    result = Resources.Load(resourcePath, type);
                }
            }

            return result;
        }
    }
}
