/*
 * Reads preload groups from XML text assets, turns their entries into a list of bundle names,
 * downloads those bundles and then fills resource stores and object pools from them.
 * LoadPreloadGroups must run first: it fills the shared static fields _currentPreloadGroups and
 * _downloadBundleNames, which every later step reads. PreloadToStore then starts every download
 * and polls each frame until all have returned. Bundles named in an Assets entry are handed to
 * ResourceManager's store, and the rest are fully loaded and kept in SceneBundles. PreloadToPool
 * pushes prefabs into pools, and UnloadSceneBundles releases the kept bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework
{
    public class PreloadManager : Singleton<PreloadManager>
    {

        static private List<PreloadGroup> _currentPreloadGroups;
        static private string[] _downloadBundleNames;
        private static string _preloadGroupPath = "TextAssets/PreloadGroup/";
	    /// <summary>
	    /// Set to false when PreloadToStore starts, and after each polling pass set to whether
	    /// every bundle had returned.
	    /// </summary>
	    private static bool isDone = true;

        /// <summary>
        /// Returns 0 until LoadPreloadGroups has finished, because the array is only assigned at
        /// its end.
        /// </summary>
        public static int BundleCount { get { return _downloadBundleNames != null ? _downloadBundleNames.Length : 0; } }

        /// <summary>
        /// Reports progress for one collected bundle; an index at or past the end counts as
        /// complete and returns 1.
        /// </summary>
        public static float ProgressOfLoading(int Index)
        {
            if (_downloadBundleNames != null && Index < _downloadBundleNames.Length)
            {
                return global::DownloadManager.Instance.ProgressOfBundles(new[] { _downloadBundleNames[Index] });
            }
            else
            {
                return 1;
            }
         }

        static HashSet<AssetBundle> _sceneBundles;
        /// <summary>
        /// Created on first use; holds bundles that PreloadToStore fully loaded because no Assets
        /// entry named them, so UnloadSceneBundles can release them later.
        /// </summary>
        static HashSet<AssetBundle> SceneBundles
        {
            get
            {
                if (_sceneBundles == null)
                {
                    _sceneBundles = new HashSet<AssetBundle>();
                }
                return _sceneBundles;
            }
        }

        /// <summary>
        /// Returns 1 when resources do not come from the download manager or no bundle names were
        /// collected, so callers waiting for 1 never stall.
        /// </summary>
        public static float ProgressOfLoading()
        {
            if (ResourceManager.ResourceSetting == ResourceManager.DataResourceSetting.LoadFromDownloadManager)
            {
                if (_downloadBundleNames != null && _downloadBundleNames.Length > 0)
                {
                    float f = global::DownloadManager.Instance.ProgressOfBundles(_downloadBundleNames);
                    return f;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }

        public class PreloadAssetData
        {
            private string _name;
            private ResourceStoreType _rsType;

            public PreloadAssetData(string name, ResourceStoreType rsType)
            {
                _name = name;
                _rsType = rsType;
            }

            public string Name { get { return _name; } }
            public ResourceStoreType ResourceStoreType { get { return _rsType; } }
        }

        public class PreloadSceneData
        {
            private string _name;
            private bool _fromBundle;
            public PreloadSceneData(string name, bool fromBundle)
            {
                _name = name;
                _fromBundle = fromBundle;
            }

            public string Name { get { return _name; } }
            public bool FromBundle { get { return _fromBundle; } }
        }

        public class PreloadPrefabData
        {
            private string _name;
            private int _amount;
            private PoolType _pType;

            public PreloadPrefabData(string name, int amount, PoolType pType)
            {
                _name = name;
                _amount = amount;
                _pType = pType;
            }

            public string Name { get { return _name; } }
            public int Amount { get { return _amount; } }
            public PoolType PType { get { return _pType; } }
        }

        /// <summary>
        /// The root element's name becomes Name; only child elements named Scenes, Prefabs or
        /// Assets are read, and any other child is ignored.
        /// </summary>
        public class PreloadGroup
        {
            private string _name;
            private List<PreloadPrefabData> _prefabs;
            private List<PreloadSceneData> _scenes;
            private List<PreloadAssetData> _assets;

            public PreloadGroup(string xmlData)
            {
                Load(xmlData);
            }

            public string Name { get { return _name; } }
            public List<PreloadPrefabData> Prefabs { get { return _prefabs; } }
            public List<PreloadSceneData> Scenes { get { return _scenes; } }
            public List<PreloadAssetData> Assets { get { return _assets; } }

            public void Load(string xmlData)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the XML are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml(xmlData);
                XmlNode rootNode = doc.DocumentElement;

                _name = rootNode.Name;
                _scenes = new List<PreloadSceneData>();
                _prefabs = new List<PreloadPrefabData>();
                _assets = new List<PreloadAssetData>();

                // A missing attribute makes the indexer return null and its .Value throw; a bad
                // value makes the Parse call throw; either way the exception leaves the
                // constructor.
                foreach(XmlNode child in rootNode.ChildNodes)
                {
                    if(child.Name == "Scenes")
                    {
                        foreach(XmlNode sceneNode in child.ChildNodes)
                        {
                            string sName = sceneNode.InnerText;
                            // Each entry's inner text is its name; FromBundle must be a value that
                            // Boolean.Parse accepts, such as "true" or "False".
                            bool sFromBundle = Boolean.Parse(sceneNode.Attributes["FromBundle"].Value);
                            _scenes.Add(new PreloadSceneData(sName, sFromBundle));
                        }
                    }
                    else if(child.Name == "Prefabs")
                    {
                        foreach(XmlNode prefabNode in child.ChildNodes)
                        {
                            string pName = prefabNode.InnerText;
                            // Amount and PoolType are required on every prefab entry, and the
                            // PoolType text must match an enum member name.
                            int pAmount = Int32.Parse(prefabNode.Attributes["Amount"].Value);
                            PoolType pType = (PoolType)Enum.Parse(typeof(PoolType), prefabNode.Attributes["PoolType"].Value);
                            _prefabs.Add(new PreloadPrefabData(pName, pAmount, pType));
                        }
                    }
                    else if(child.Name == "Assets")
                    {
                        foreach(XmlNode assetNode in child.ChildNodes)
                        {
                            string aName = assetNode.InnerText;
                            ResourceStoreType rsType = (ResourceStoreType)Enum.Parse(typeof(ResourceStoreType), assetNode.Attributes["ResourceStoreType"].Value);
                            _assets.Add(new PreloadAssetData(aName, rsType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each call replaces the previous group list. A path is read only when resources come from
        /// the download manager and the text asset is inside a bundle; any other path is skipped
        /// without a log.
        /// </summary>
        static public IEnumerator LoadPreloadGroups(string[] resPaths, string customscenename = null)
        {
            while (!ResourceManager.IsReady)
            {
                yield return null;
            }

            _currentPreloadGroups = new List<PreloadGroup>();
            List<string> downloadBundleNames = new List<string>();
            for (int i = 0; i < resPaths.Length;  i++)
            {
                if (ResourceManager.ResourceSetting == ResourceManager.DataResourceSetting.LoadFromDownloadManager && Singleton<ResourceManager>.Instance.IsResourceInBundle(_preloadGroupPath + resPaths[i]))
                {
                    // Waiting for the async load to finish lets the synchronous GetAsset below
                    // find the text asset already in the permanent store.
                    yield return Instance.StartCoroutine(ResourceManager.GetAssetAsync(_preloadGroupPath + resPaths[i], typeof(TextAsset), ResourceStoreType.StoreForPermanent, null));
                    var pgData = ResourceManager.GetAsset(_preloadGroupPath + resPaths[i], typeof(TextAsset), ResourceStoreType.StoreForPermanent); 
                    if (pgData != null)
                    {
                        TextAsset pgDataAsset = (TextAsset)pgData;
                        PreloadGroup pg = new PreloadGroup(pgDataAsset.text);
                        _currentPreloadGroups.Add(pg);

                        // Asset names are used directly as bundle names; the Contains check keeps
                        // one copy when several groups list the same asset.
                        for (int j = 0; j < pg.Assets.Count; j++)
                        {
                            if (!downloadBundleNames.Contains(pg.Assets[j].Name))
                            {
                                downloadBundleNames.Add(pg.Assets[j].Name);
                            }
                        }

						// Scenes are added only when FromBundle is true; scenes loaded some other
						// way need no download.
						for (int j = 0; j < pg.Scenes.Count; j++)
						{
							if (!downloadBundleNames.Contains(pg.Scenes[j].Name) && pg.Scenes[j].FromBundle)
							{
								// With a custom scene name, only the scene whose name matches it
								// exactly is added; for example, with "B" and scenes A and B, only
								// B is added.
								if (!string.IsNullOrEmpty(customscenename) && string.Compare(customscenename, pg.Scenes[j].Name) != 0) continue;
								downloadBundleNames.Add(pg.Scenes[j].Name);
							}
						}
                    }
                    else
                    {
                        CommonLogger.Debug("[PreloadManager.LoadPreloadGroups] Load PreloadGroup [" + resPaths[i] + "] failed");
                    }
                }
            }

            // Assigned only once every path has been handled, so progress queries in the meantime
            // see the old array or null.
            _downloadBundleNames = downloadBundleNames.ToArray();
        }

        /// <summary>
        /// Needs LoadPreloadGroups to have finished first, because both static fields it reads are
        /// null before that.
        /// </summary>
        static public IEnumerator PreloadToStore()
        {
            while (!ResourceManager.IsReady)
            {
                yield return null;
            }

	        isDone = false;

            // Maps each bundle name to its first Assets entry, so when groups disagree, the store
            // type of the earliest group wins.
            Dictionary<string, PreloadAssetData> alreadyload = new Dictionary<string, PreloadAssetData>();
            foreach(PreloadGroup pg in _currentPreloadGroups)
            {
                foreach(PreloadAssetData assetData in pg.Assets)
                {
                    if (!alreadyload.ContainsKey(assetData.Name))
                    {
                        alreadyload.Add(assetData.Name, assetData);
                    }
                }
            }
            // Every download is started before polling begins, so the bundles download in
            // parallel.
            foreach (string bundle in _downloadBundleNames)
            {
                ResourceManager.DownloadSceneBundle(bundle);
            }

            bool allGood = false;
            // Each pass walks all bundles again; a bundle that is already loaded is handled again
            // on each pass, and the HashSet keeps a single entry for it.
            do
            {
                allGood = true;
                foreach (string bundle in _downloadBundleNames)
                {
                    var sceneWWW = ResourceManager.GetSceneBundleWWW(bundle);
                    // No request object yet means the bundle has not returned, which forces
                    // another pass one frame later.
                    if (sceneWWW == null)
                    {
                        allGood = false;
                    }
                    else if (sceneWWW.error != null)
                    {
						CommonLogger.Error("[PreloadManager.PreloadToStore] Scene [" + bundle + "] download failed");
                    }
                    else if (!alreadyload.ContainsKey(bundle))
                    {
                        sceneWWW.assetBundle.LoadAll();
                        SceneBundles.Add(sceneWWW.assetBundle);
                    }
                    else if (alreadyload.ContainsKey(bundle))
                    {
                        ResourceManager.PushAssetsToStore(bundle, sceneWWW, alreadyload[bundle].ResourceStoreType);
                    }
                }

	            isDone = allGood;

                yield return null;
            } while (!allGood);
        }

        /// <summary>
        /// For each prefab entry, the path comes from its pool type and name, and the prefab is
        /// loaded synchronously; a prefab that cannot be loaded is logged and skipped, and the
        /// remaining entries are still processed.
        /// </summary>
        static public IEnumerator PreloadToPool()
        {
            while (!ResourceManager.IsReady)
            {
                yield return null;
            }

            foreach(PreloadGroup pg in _currentPreloadGroups)
            {
                foreach(PreloadPrefabData prefabData in pg.Prefabs)
                {
                    string assetPath = ResourceManager.GetResourcePath(prefabData.PType, prefabData.Name);
                    GameObject prefab = ResourceManager.GetAsset(assetPath, typeof(GameObject)) as GameObject;
                    if (prefab != null)
                    {
                        if (prefab is GameObject)
                        {
                            ResourceManager.PushPrefabToPool(prefabData.PType, prefab, prefabData.Amount);
                        }
                    }
                    else
                    {
                        CommonLogger.Debug("[ResourceManager.Preload] Object [" + assetPath + "] load failed");
                    }
                }
            }
        }

        /// <summary>
        /// Unload(true) also destroys objects already loaded from these bundles; clearing the set
        /// means a second call does nothing until PreloadToStore adds more.
        /// </summary>
        static public void UnloadSceneBundles()
        {
            foreach (var bundle in SceneBundles)
            {
                bundle.Unload(true);
            }
            SceneBundles.Clear();
        }
    }
}
