using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Zenlebex.Framework.Logging;

/// <summary>
/// One entry of the bundle list: the bundle's name, the asset paths it holds, whether it holds
/// scenes, and the bundle it depends on.
/// </summary>
public class BundleData
{
    public string name;
    public List<string> includs = new List<string>();
    public bool sceneBundle;
    public string parent;
}

/// <summary>
/// Downloads asset bundles by name from the AssetBundles folder of the streaming assets, one WWW
/// per bundle, started with the bundles it depends on. The list of built bundles is read from
/// "Bundles.xml" there: &lt;Bundles&gt;&lt;Bundle Name="" Scene="false" Parent=""&gt;&lt;Include&gt;asset path&lt;/Include&gt;...
/// </summary>
public class DownloadManager
{
    private static DownloadManager _instance;

    public static DownloadManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DownloadManager();
            }
            return _instance;
        }
    }

    private readonly string _root = "file://" + Application.streamingAssetsPath + "/AssetBundles/";
    private readonly WWW _configWWW;
    private BundleData[] _builtBundles;
    private readonly Dictionary<string, WWW> _wwws = new Dictionary<string, WWW>();

    private DownloadManager()
    {
        _configWWW = new WWW(_root + "Bundles.xml");
    }

    /// <summary>
    /// True once the bundle list is read; a list that cannot be fetched counts as empty.
    /// </summary>
    public bool ConfigLoaded
    {
        get
        {
            if (_builtBundles == null && _configWWW.isDone)
            {
                List<BundleData> bundles = new List<BundleData>();
                if (_configWWW.error != null)
                {
                    CommonLogger.Error("[DownloadManager] Bundle list download failed: " + _configWWW.error);
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(new MemoryStream(_configWWW.bytes));
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        BundleData data = new BundleData();
                        data.name = node.Attributes["Name"].Value;
                        data.sceneBundle = node.Attributes["Scene"] != null && bool.Parse(node.Attributes["Scene"].Value);
                        data.parent = node.Attributes["Parent"] != null ? node.Attributes["Parent"].Value : string.Empty;
                        foreach (XmlNode include in node.ChildNodes)
                        {
                            data.includs.Add(include.InnerText);
                        }
                        bundles.Add(data);
                    }
                }
                _builtBundles = bundles.ToArray();
            }
            return _builtBundles != null;
        }
    }

    public BundleData[] BuiltBundles
    {
        get { return _builtBundles; }
    }

    /// <summary>
    /// The bundles that bundleName depends on, the farthest first; a new list each call.
    /// </summary>
    public List<string> getDependList(string bundleName)
    {
        List<string> depends = new List<string>();
        BundleData data = GetBundleData(bundleName);
        while (data != null && !string.IsNullOrEmpty(data.parent))
        {
            depends.Insert(0, data.parent);
            data = GetBundleData(data.parent);
        }
        return depends;
    }

    public void StartDownload(string bundleName)
    {
        foreach (string depend in getDependList(bundleName))
        {
            StartOne(depend);
        }
        StartOne(bundleName);
    }

    public IEnumerator WaitDownload(string bundleName)
    {
        StartDownload(bundleName);
        List<string> names = getDependList(bundleName);
        names.Add(bundleName);
        while (ProgressOfBundles(names.ToArray()) < 1f)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The bundle's WWW, or null when it has not been started or was disposed.
    /// </summary>
    public WWW GetWWW(string bundleName)
    {
        WWW www;
        return _wwws.TryGetValue(bundleName, out www) ? www : null;
    }

    public void DisposeWWW(string bundleName)
    {
        WWW www;
        if (_wwws.TryGetValue(bundleName, out www))
        {
            www.Dispose();
            _wwws.Remove(bundleName);
        }
    }

    /// <summary>
    /// Mean progress of the bundles; one not started counts as 0.
    /// </summary>
    public float ProgressOfBundles(string[] bundleNames)
    {
        if (bundleNames.Length == 0)
        {
            return 1f;
        }

        float sum = 0f;
        foreach (string bundleName in bundleNames)
        {
            WWW www = GetWWW(bundleName);
            sum += www == null ? 0f : www.progress;
        }
        return sum / bundleNames.Length;
    }

    private void StartOne(string bundleName)
    {
        if (!_wwws.ContainsKey(bundleName))
        {
            _wwws.Add(bundleName, new WWW(_root + bundleName + ".assetbundle"));
        }
    }

    private BundleData GetBundleData(string bundleName)
    {
        if (_builtBundles != null)
        {
            foreach (BundleData data in _builtBundles)
            {
                if (data.name == bundleName)
                {
                    return data;
                }
            }
        }
        return null;
    }
}
