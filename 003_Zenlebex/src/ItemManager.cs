/*
 * A client-side cache of the player's equipment and material items, filled from server replies and
 * read by static helpers. Static request methods start a GameNetwork timeout or retry and then
 * send a request. Each reply handler calls GameNetwork.DeInit and rebuilds the cached collections
 * from scratch. It then runs the one-shot refresh callbacks followed by the persistent refresh
 * delegates. Materials are held three ways: _materialItems per item ID, _stackCount per item type,
 * and _materials as display stacks split by each type's MaxStack, which ConsumeMaterialItem and
 * OnReceiveItemInfos keep consistent.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Protocol;
using UnityEngine;

public class ItemManager : ItemSystemManager
{
    /// <summary>
    /// Persistent listeners fired after every equipment rebuild. Unlike the private callbacks
    /// below, they are never reset.
    /// </summary>
    public Action EquipRefreshDelegate = () => { };

    public Action ItemRefreshDelegate = () => { };

    private Action _refreshEquipCallback = () => { };

    private Action _refreshItemCallback = () => { };

    /// <summary>
    /// The number of individual items per item type ID, counted from the last item reply and
    /// decremented by ConsumeMaterialItem.
    /// </summary>
    private Dictionary<uint, int> _stackCount;

    /// <summary>
    /// A scratch queue, so matching stacks are removed after the scan instead of while _materials
    /// is being iterated.
    /// </summary>
    private Queue<MaterialStackItem> _tmpDelItems;

    public ItemManager()
    {
        _stackCount = new Dictionary<uint, int>();
        _tmpDelItems = new Queue<MaterialStackItem>();

        Server.Agent.OnGetItemInfo += OnReceiveItemInfos;
        Server.Agent.OnResEquipInfo += OnReceiveEquipInfos;
        Server.Agent.OnResConsumeItem += SellStuffCallback;
        Server.LobbyView.Agent.OnResEquipMount += OnReceiveEquipMountResponse;
    }

    public static void GetEquipsFromServer(Action callback = null)
    {
        ((ItemManager)Instance).RefreshEquips(callback);
    }

    public static void GetMaterialFromServer(Action callback = null)
    {
        ((ItemManager)Instance).RefreshItems(callback);
    }

    public static void Arm(ulong charID, ulong equipID)
    {
        // If the mount reply does not arrive, the timeout action re-fetches the whole equipment
        // list.
        GameNetwork.InitTimeOut(() => GetEquipsFromServer(null));
        Server.LobbyView.Agent.ReqEquipMount(charID, equipID);
    }

    public static void UnArm(ulong equipID)
    {
        GameNetwork.InitTimeOut(() => GetEquipsFromServer(null));
        Server.LobbyView.Agent.ReqEquipMount(0, equipID);
    }

    /// <summary>
    /// Returns 0 for a type that was absent from the last item reply.
    /// </summary>
    public static int CheckItemCount(uint itemTypeID)
    {
        int ret = 0;
        ItemManager data = (ItemManager)ItemSystemManager.Instance;
        if (data._stackCount.ContainsKey(itemTypeID))
        {
            ret = data._stackCount[itemTypeID];
        }

        return ret;
    }

    public static bool TryGetItemID(uint itemTypeID, out ulong itemID)
    {
        itemID = 0;
        ItemManager data = (ItemManager)ItemSystemManager.Instance;

        // Returns the first match in dictionary enumeration order, so with several items of one
        // type the ID returned is not fixed. itemID stays 0 when nothing matches.
        foreach (var item in data._materialItems)
        {
            if (item.Value.ItemTypeID == itemTypeID)
            {
                itemID = item.Key;

                return true;
            }
        }

        return false;
    }

    public static void ConsumeMaterialItem(uint itemTypeID)
    {
        ItemManager data = (ItemManager)Instance;

        data._tmpDelItems.Clear();

        // Only the per-type count is decremented here. Removing the item from _materialItems is
        // left to the caller, as SellStuffCallback does.
        if (data._stackCount.ContainsKey(itemTypeID))
            data._stackCount[itemTypeID] -= 1;
        else
        {
            CommonLogger.Error("[ItemInfoSet.ConsumeMaterialItem] cannot found item(" + itemTypeID + ")");
            return;
        }

        // Every stack of this type is dropped and then rebuilt from the new count below, so no
        // stack needs partial adjustment.
        for (int i = 0; i < data._materials.Count; i++)
        {
            if (data._materials[i].ItemTypeID == itemTypeID)
            {
                data._tmpDelItems.Enqueue(data._materials[i]);
            }
        }

        while (data._tmpDelItems.Count > 0)
        {
            data._materials.Remove(data._tmpDelItems.Dequeue());
        }

        ItemAttributeData itemData;
        if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(itemTypeID, out itemData))
        {
            // A MaxStack of 0 would make the modulo in UpdateMaterials divide by zero, so such
            // types keep no stacks at all.
            if (itemData.MaxStack == 0)
            {
                return;
            }

            data.UpdateMaterials(itemTypeID, data._stackCount[itemTypeID], (int)itemData.MaxStack);
        }
        else
        {
            CommonLogger.Error("[ItemInfoSet.ConsumeMaterialItem] cannot found item(" + itemTypeID + ")");
        }
    }

    public static void SellEquip(int type, ulong stuffID)
    {
        GameNetwork.InitTimeOut(() => GetEquipsFromServer(null));
        Server.Agent.ReqSell(type, stuffID);
    }

    public static void SellItem(int type, ulong stuffID)
    {
        GameNetwork.InitTimeOut(() => GetMaterialFromServer(null));
        Server.Agent.ReqSell(type, stuffID);
    }

    /// <summary>
    /// Callbacks pile up across calls made before the reply and are cleared only in
    /// OnReceiveEquipInfos.
    /// </summary>
    protected override void RefreshEquips(Action callback)
    {
        if (callback != null)
        {
            _refreshEquipCallback += callback;
        }

        GameNetwork.InitRetry(() =>
        {
            Server.LobbyView.Agent.ReqEquipInfo();
        });
    }

    protected override void RefreshItems(Action callback)
    {
        if (callback != null)
        {
            _refreshItemCallback += callback;
        }

        GameNetwork.InitRetry(() =>
        {
            Server.Agent.ReqItemInfo();
        });
    }

    private void SellStuffCallback(bool isSuccess, int itemType, ulong itemID, uint typeID)
    {
        GameNetwork.DeInit();

        if (isSuccess)
        {
            switch ((ItemType)itemType)
            {
                case ItemType.Weapons:
                case ItemType.Armor:
                case ItemType.Necklace:
                case ItemType.Rings:
                    // Sold equipment is re-fetched from the server rather than removed locally.
                    RefreshEquips(null);
                    break;

                case ItemType.Materials:
                case ItemType.Item:
                    // An item ID missing from the cache is ignored. Otherwise the item entry, its
                    // count and its stacks are all updated before listeners run.
                    if (_materialItems.ContainsKey(itemID))
                    {
                        _materialItems.Remove(itemID);
                        ConsumeMaterialItem(typeID);   // update _materials
                        ItemRefreshDelegate();
                    }
                    break;

            }

            MissionSystem.GetMissionFromServer(null);
        }
        else
        {
            CommonLogger.Warn("[ItemManager.SellStuffCallback] Fail to Sell Stuff.");
        }
    }

    private void OnReceiveEquipMountResponse(CharInfoData charInfo)
    {
        GameNetwork.DeInit();

        CommonLogger.Debug("[Equip.Mount] " + charInfo.CharID + " equip_ids = " + CommonUtility.GetArrayString<ulong>(charInfo.EquipIDs));

        if (GameNetwork.LocalPlayer.PlayerCharacters.ContainsKey(charInfo.CharID))
        {
            PlayerCharacter pc = GameNetwork.LocalPlayer.PlayerCharacters[charInfo.CharID];
            // The character's equipment list is replaced wholesale with the server's array.
            pc.EquipIDs = charInfo.EquipIDs;
        }
        else
        {
            CommonLogger.Error("[ItemManager.OnReceiveEquipMountResponse] Character : " + charInfo.CharID + " is not in the localplayer.");
        }
    }

    private void OnReceiveItemInfos(ItemInfoData[] data)
    {
        GameNetwork.DeInit();

        // The reply is the full item list, so all three material views are cleared and rebuilt.
        // ItemIDs in the reply must be unique, since Dictionary.Add throws on a repeated key.
        _stackCount.Clear();
        _materialItems.Clear();
        _materials.Clear();

        for (int i = 0; i < data.Length; i++)
        {
            MaterialItem materialItem = new MaterialItem(data[i]);
            _materialItems.Add(data[i].ItemID, materialItem);

            if (!_stackCount.ContainsKey(data[i].ItemTypeID))
            {
                _stackCount.Add(data[i].ItemTypeID, 0);
            }

            _stackCount[data[i].ItemTypeID]++;
        }

        foreach (var itemData in _stackCount)
        {
            ItemAttributeData data2;
            if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(itemData.Key, out data2))
            {
                if (data2.MaxStack == 0)
                {
                    continue;
                }
                UpdateMaterials(itemData.Key, itemData.Value, (int)data2.MaxStack);
            }
            else
            {
                // Type ID 0 with no attribute data is skipped silently; only other unknown types
                // are logged.
                if (itemData.Key > 0)
                {
                    CommonLogger.Error("[ItemInfoSet.StackCount] cannot found item(" + itemData.Key + ")");
                }
            }
        }

        if (!_isItemInit)
        {
            _isItemInit = true;
        }

        // One-shot callbacks run and are reset before the persistent delegate fires.
        _refreshItemCallback();
        _refreshItemCallback = () => { };
        ItemRefreshDelegate();
    }

    /// <summary>
    /// Splits count items into full stacks of maxStack plus one partial stack. For count 7 and
    /// maxStack 3: remainder 1, quotient 6, rounded 2, giving two stacks of 3 and one of 1. A count
    /// of 0 adds nothing. Because quotient is an exact multiple of maxStack, the rounding never
    /// changes the result.
    /// </summary>
    private void UpdateMaterials(uint itemTypeID, int count, int maxStack)
    {
        int remainder = count % maxStack;

        int quotient = count - remainder;

        int rounded = (int)Math.Round((double)quotient / (double)maxStack);

        for (int i = 0; i < rounded; i++)
        {
            MaterialStackItem data = new MaterialStackItem(itemTypeID, maxStack);
            _materials.Add(data);
        }

        if (remainder > 0)
        {
            MaterialStackItem data = new MaterialStackItem(itemTypeID, remainder);
            _materials.Add(data);
        }
    }

    private void OnReceiveEquipInfos(EquipInfoData[] equipInfos)
    {
        GameNetwork.DeInit();

        // The equipment reply also replaces the cache wholesale, so EquipIDs must be unique for
        // Add to succeed.
        _equipItems.Clear();
        _equips.Clear();

        for (int i = 0; i < equipInfos.Length; i++)
        {
            EquipItem equipItem = new EquipItem(equipInfos[i]);
            _equipItems.Add(equipInfos[i].EquipID, equipItem);
            _equips.Add(equipItem);
        }

        if (!_isEquipInit)
        {
            _isEquipInit = true;
        }

        _refreshEquipCallback();
        _refreshEquipCallback = () => { };
        EquipRefreshDelegate();
    }
}
