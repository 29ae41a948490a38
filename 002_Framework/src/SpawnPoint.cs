/*
 * Holds the serializable data for single spawn markers and a group that loads them from an XML
 * text asset. The path constructor has XmlSerializer build a whole SpawnPointGroup from the stream
 * ClientFileLoader returns. It then copies the scene name, mode, points and nested wave groups
 * into the new instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

[Serializable]
public class SpawnPoint
{
    public string SpawnPointName;
    public uint ID;
    public int MaxSpawn;
    public ulong Gold;
    public int GroupID;
    public Vector3 Position;
    public Vector3 Rotation;
    public SpawnType Type;
    public bool IsBoss;
    public float DelayTime;
    /// <summary>
    /// Field initialisers keep these values whenever the XML omits the element.
    /// </summary>
    public List<uint> BulletIDs = new List<uint>();
    public CampType Camp = CampType.Camp1;
    public bool Active = true;
}
public class SpawnPointGroup
{
    public SpawnModeType Mode;
    public string SceneName = string.Empty;
    public List<SpawnPoint> Data = new List<SpawnPoint>();
    public List<SpawnPointGroup> WaveData = new List<SpawnPointGroup>();

    /// <summary>
    /// A null or empty path, or any load or parse exception, leaves the defaults: empty lists and
    /// an empty scene name.
    /// </summary>
    public SpawnPointGroup(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            XmlSerializer xs = new XmlSerializer(typeof(SpawnPointGroup));
            try
            {
                ClientFileLoader myFileLoader = new ClientFileLoader();
                // The serializer creates a separate instance, so its fields are copied into this
                // one.
                SpawnPointGroup result = (SpawnPointGroup)xs.Deserialize(myFileLoader.GetStream(path));
                SceneName = result.SceneName;
                Mode = result.Mode;
                Data = result.Data;
                WaveData = result.WaveData;
                CommonLogger.Debug("Spawn Point File is Loaded.");
            }
            catch (Exception e)
            {
                CommonLogger.Debug("Spawn Point File load error: " + e.Message.ToString());
            }
        }
    }

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor.
    /// </summary>
    public SpawnPointGroup() { }
}
