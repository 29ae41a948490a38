/*
 * Reads one preload group from an XML stream into dictionaries of scene, prefab and asset entries
 * keyed by each item's text. The root element's name becomes the group name. Its Scenes, Prefabs
 * and Assets children hold item elements whose attributes give each entry's settings, and other
 * children are skipped. The three entry classes are read-only holders filled by Load.
 * PreloadGroup's dictionaries stay null until Load runs and are replaced on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Zenlebex.Framework
{
    /// <summary>
    /// Asset entry: a name plus the store type read from its ResourceStoreType attribute.
    /// </summary>
    public class PreloadAssetData
    {
        private string _name;
        private ResourceStoreType _rsType;
        
        public PreloadAssetData(string name, ResourceStoreType rsType)
        {
            _name = name;
            _rsType = rsType;
        }
        
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// ResourceStoreType。
        /// </summary>
        public ResourceStoreType ResourceStoreType
        {
            get
            {
                return _rsType;
            }
        }
    }

    /// <summary>
    /// Scene entry: a name plus whether it is loaded from a bundle, taken from the FromBundle
    /// attribute.
    /// </summary>
    public class PreloadSceneData
    {
        private string _name;
        private bool _fromBundle;
        
        public PreloadSceneData(string name, bool fromBundle)
        {
            _name = name;
            _fromBundle = fromBundle;
        }
        
        public string Name
        {
            get
            {
                return _name;
            }
        }
        
        public bool FromBundle
        {
            get
            {
                return _fromBundle;
            }
        }
    }
    
    /// <summary>
    /// Prefab entry: a name, a count from the Amount attribute, and the pool it belongs to.
    /// </summary>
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
        
        public string Name
        {
            get
            {
                return _name;
            }
        }
        
        public int Amount
        {
            get
            {
                return _amount;
            }
        }
        
        public PoolType PType
        {
            get
            {
                return _pType;
            }
        }
    }
    
    public class PreloadGroup
    {
        private string _name;
        private Dictionary<string, PreloadPrefabData> _prefabs;
        private Dictionary<string, PreloadSceneData> _scenes;
        private Dictionary<string, PreloadAssetData> _assets;
        
        public PreloadGroup()
        {
        }
        
        /// <summary>
        /// 组名。
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
        
        /// <summary>
        /// 预制体。
        /// </summary>
        public Dictionary<string, PreloadPrefabData> Prefabs
        {
            get
            {
                return _prefabs;
            }
        }
        
        /// <summary>
        /// 场景。
        /// </summary>
        public Dictionary<string, PreloadSceneData> Scenes
        {
            get
            {
                return _scenes;
            }
        }
        
        /// <summary>
        /// 资源。
        /// </summary>
        public Dictionary<string, PreloadAssetData> Assets
        {
            get
            {
                return _assets;
            }
        }

        /// <summary>
        /// 载入一个预加载组文件的数据。
        /// </summary>
        public void Load(Stream streamData)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(streamData);
            XmlNode node2 = xmlDoc.DocumentElement;
            // The root tag names the group, e.g. a root element <Battle> gives Name "Battle".
            this._name = node2.Name;

            this._scenes = new Dictionary<string, PreloadSceneData>();
            this._prefabs = new Dictionary<string, PreloadPrefabData>();
            this._assets = new Dictionary<string, PreloadAssetData>();

            // Item element names inside a section are not checked; only their text and attributes
            // are read.
            foreach (XmlNode node3 in node2.ChildNodes)
            {
                if (node3.Name == "Scenes") // 先载入场景配置。
                {
                    foreach (XmlNode node4 in node3.ChildNodes)
                    {
                        string sceneName = node4.InnerText;
                        // A missing attribute throws NullReferenceException. bool.Parse takes only
                        // true or false in any case, e.g. <S FromBundle="True">Town</S> adds key
                        // Town with FromBundle true.
                        bool fromBundle = bool.Parse(node4.Attributes["FromBundle"].Value);
                        // A repeated name throws ArgumentException and leaves the group partly
                        // filled.
                        this._scenes.Add(sceneName, new PreloadSceneData(sceneName, fromBundle));
                    }
                }
                else if (node3.Name == "Prefabs") // 再载入预制件配置。
                {
                    foreach (XmlNode node4 in node3.ChildNodes)
                    {
                        string prefabName = node4.InnerText;
                        // int.Parse throws FormatException on text such as "five" or an empty
                        // value.
                        int amount = int.Parse(node4.Attributes["Amount"].Value);
						// Enum.Parse is case-sensitive and throws ArgumentException for an unknown
						// name; it also accepts a numeric string.
						PoolType pType = (PoolType)Enum.Parse(typeof(PoolType), node4.Attributes["PoolType"].Value);
                        this._prefabs.Add(prefabName, new PreloadPrefabData(prefabName, amount, pType));
                    }
                }
                else if (node3.Name == "Assets")
                {
                    foreach (XmlNode node4 in node3.ChildNodes)
                    {
                        string assetName = node4.InnerText;
                        // The same parsing rules as PoolType above apply, and duplicate asset
                        // names throw as well.
                        ResourceStoreType resourceStoreType = (ResourceStoreType)Enum.Parse(typeof(ResourceStoreType), node4.Attributes["ResourceStoreType"].Value);
                        this._assets.Add(assetName, new PreloadAssetData(assetName, resourceStoreType));
                    }
                }
            }
        }
    }
}
