using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

/// <summary>
/// Which character or skill an NFC card stands for. Read once from the text asset
/// "TextAssets/NFCTagMap": one card a line, "&lt;TagType&gt; &lt;UID in hex&gt; &lt;attribute ID&gt;".
/// </summary>
public class NFCTagMap
{
    public enum TagType
    {
        /// <summary>
        /// A card read by the phone: unlocks the character in the lobby.
        /// </summary>
        UID,
        /// <summary>
        /// A character card read in battle: calls the character as guardian.
        /// </summary>
        CharTag,
        /// <summary>
        /// A skill card read in battle: the follower uses the skill.
        /// </summary>
        Sp_Atk_Tag,
    }

    private Dictionary<string, uint>[] _maps;

    private static NFCTagMap _instance;
    public static NFCTagMap Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NFCTagMap();
            }
            return _instance;
        }
    }

    private NFCTagMap()
    {
        _maps = new Dictionary<string, uint>[Enum.GetValues(typeof(TagType)).Length];
        for (int i = 0; i < _maps.Length; i++)
        {
            _maps[i] = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        }
        TextAsset asset = ResourceManager.GetAsset("TextAssets/NFCTagMap", typeof(TextAsset)) as TextAsset;
        string[] lines = asset.text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string[] fields = lines[i].Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 3)
            {
                _maps[(int)Enum.Parse(typeof(TagType), fields[0])][fields[1]] = uint.Parse(fields[2]);
            }
        }
    }

    /// <summary>
    /// 0 when the card is not in the map.
    /// </summary>
    public uint GetAttrID(TagType type, string uid)
    {
        uint attrID;
        _maps[(int)type].TryGetValue(uid, out attrID);
        return attrID;
    }

    public uint GetAttrID(TagType type, byte[] uid)
    {
        return GetAttrID(type, BitConverter.ToString(uid).Replace("-", string.Empty));
    }
}
