/*
 * Drives the lottery draw sequence: the draw scene and egg cutscene, then the result list, then a
 * panel for each newly obtained character, and finally it hides the scene and reopens the gacha
 * mall. SetEggData stores the drawn loot and queues new characters, and PlayResult shows the list.
 * PlayNewCharacters passes itself as the closing callback, so the queue is worked through one
 * panel at a time. A single instance set by Init holds the scene objects and sprite tables, while
 * the draw lists are static. IsPlayingCutscene is true from SetEggData until the scene is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

public class LotteryManager
{
    public enum LotteryType
    {
        Book_Normal = 1,
        Book_High,
        Book_Low,
    }

    /// <summary>
    /// Passed to the cutscene UI when a draw starts.
    /// </summary>
    public static LotteryType BookType { get; set; }

    public static string LockModelName = "Magic_Lock";

    /// <summary>
    /// Null until Init has been called; every static member that touches instance state depends on
    /// it.
    /// </summary>
    public static LotteryManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public static bool IsPlayingCutscene { get; private set; }

    private List<string> _eggSpriteNameList;

    private Dictionary<int, string> _eggSpriteNames;
    private static List<LootInfoData> _eggList = new List<LootInfoData>();

    private static Queue<CharactersAttributeData> _firstGetCharList = new Queue<CharactersAttributeData>();
    private System.Action _finishCb;

    private GameObject _lotteryBackground;
    private Transform[] _nfcSceneObjs;

    private static LotteryManager _instance;

    public LotteryManager()
    {
        _eggSpriteNameList = new List<string>();
        _finishCb = PlayNewCharacters;
        // Maps a quality or star value from 1 to 7 to an egg sprite. GetEggsSpriteName indexes it
        // directly, so those values must fall in that range.
        _eggSpriteNames = new Dictionary<int, string>
        {
            { 1, "Pic_Lottery_R" },
            { 2, "Pic_Lottery_R" },
            { 3, "Pic_Lottery_SR" },
            { 4, "Pic_Lottery_SR" },
            { 5, "Pic_Lottery_SSR" },
            { 6, "Pic_Lottery_SSR" },
            { 7, "Pic_Lottery_SSR" },
        };
    }


    public static void Init(LotteryManager instance)
    {
        // Only the first instance passed in is kept; later calls are ignored.
        if (_instance == null)
        {
            _instance = instance;
            CommonLogger.Debug("Init" + instance.GetType().ToString());
        }
    }

    public static void SetEggData(LootInfoData[] data)
    {
        IsPlayingCutscene = true;
        // On the first draw only, this finds the scene root and activates every descendant,
        // including inactive ones, so later visibility toggles reach them.
        if(Instance._lotteryBackground == null)
        {
            Instance._lotteryBackground = GameObject.Find("NfcSceneRoot");
            Instance._nfcSceneObjs = Instance._lotteryBackground.GetComponentsInChildren<Transform>(true);

            for (int i = 0, length = Instance._nfcSceneObjs.Length; i < length; i++)
            {
                Instance._nfcSceneObjs[i].gameObject.SetActive(true);
            }
        }

        SetLotterySceneVisible(true);
        _eggList.Clear();
        _firstGetCharList.Clear();
        
        _eggList.AddRange(data);
        // A character missing from the book before this draw is new to the player.
        CharactersAttributeData newChar;
        foreach (LootInfoData egg in data)
        {
            if (egg.Type == ItemType.Char && !GameNetwork.LocalPlayer.CharBook.ContainsKey(egg.TypeID) &&
                CharactersAttributeData.Data.TryGetValue(egg.TypeID, out newChar) && !_firstGetCharList.Contains(newChar))
            {
                _firstGetCharList.Enqueue(newChar);
            }
        }
        LotteryCutsceneHandle.Instance.SetEggIcon(GetEggsSpriteName());
        LotteryCutsceneHandle.Instance.OpenLotteryCutsceneUI(BookType);
        
    }

    public static void PlayResult()
    {
        LotteryResultHandle.Instance.OpenLotteryResultUI(_eggList);
    }

    /// <summary>
    /// Shows the next character new to the player on its own panel, whose closing calls this again.
    /// After the last one the lottery scene is hidden and the gacha mall reopens.
    /// </summary>
    public static void PlayNewCharacters()
    {
        if (_firstGetCharList.Count > 0)
        {
            // The result panel is hidden while the new-character panel is up.
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_LotteryResult, false);
            LotteryNewCharHandle.Instance.OpenLotteryNewCharUI(_firstGetCharList.Dequeue(), Instance._finishCb);
        }
        else
        {
            SetLotterySceneVisible(false);
        }
    }

    public static string GetBookPageSpriteName(int stars)
    {

        if (Instance._eggSpriteNames.ContainsKey(stars))
        {
            return Instance._eggSpriteNames[stars];
        }
        else
        {
            // A star count missing from the table but at least its size falls back to key Count -
            // 1. With seven entries, stars 9 gives key 6, Pic_Lottery_SSR. Values below 1 log an
            // error and return null.
            if (stars >= Instance._eggSpriteNames.Count)
            {
                return Instance._eggSpriteNames[Instance._eggSpriteNames.Count - 1];
            }
            else
            {
                CommonLogger.Error("Can't find book page sprite name.");
                return null;
            }
        }
    }

    public static List<string> GetEggsSpriteName()
    {
        // Returns the same reused list each time, and it is cleared on the next call. Loot whose
        // attribute data is missing, or of another type, adds no sprite, so the list can be
        // shorter than the loot list.
        Instance._eggSpriteNameList.Clear();
        for (int i = 0; i < _eggList.Count; i++)
        {
            switch (_eggList[i].Type)
            {
                case ItemType.Weapons:
                case ItemType.Armor:
                case ItemType.Necklace:
                case ItemType.Rings:
                    EquipAttributeData equipAttr = null;
                    if (EquipAttributeData.TryGet(_eggList[i].TypeID, out equipAttr))
                    {
                        Instance._eggSpriteNameList.Add(Instance._eggSpriteNames[equipAttr.Quality]);
                    }
                    break;
                case ItemType.Materials:
                case ItemType.Item:
                    ItemAttributeData itemAttr = null;
                    if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(_eggList[i].TypeID, out itemAttr))
                    {
                        Instance._eggSpriteNameList.Add(Instance._eggSpriteNames[itemAttr.Quality]);
                    }
                    break;
                case ItemType.Char:
                    CharactersAttributeData character = null;
                    if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(_eggList[i].TypeID, out character))
                    {
                        Instance._eggSpriteNameList.Add(Instance._eggSpriteNames[(int)character.Stars]);
                    }
                    break;
            }
        }
        return Instance._eggSpriteNameList;
    }

    public static void SetLotterySceneVisible(bool isVisible)
    {
        if (Instance._lotteryBackground != null)
        {
            // Starts at 1 to skip the root's own Transform, which GetComponentsInChildren returns
            // first, so the root itself stays active.
            for (int i = 1; i < Instance._nfcSceneObjs.Length; i++)
            {
                Instance._nfcSceneObjs[i].gameObject.SetActive(isVisible);
            }
            // The lobby's upper function bar is shown only while the scene is hidden.
            LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(!isVisible);
        }
        else
        {
            CommonLogger.Debug("[LotteryManager.SetLotterySceneVisible] can't find LotteryScene.");
        }

        // Hiding the scene ends the sequence: the gacha mall reopens and the cutscene flag clears,
        // even if the scene was never found.
        if (!isVisible)
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.GachaMall, true);
            IsPlayingCutscene = false;
        }
    }
}
