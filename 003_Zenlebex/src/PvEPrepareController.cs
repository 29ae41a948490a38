/*
 * Fills the shared adventure-preparation screen for the PvE level in
 * PvEManager.CurrentChallengeStage and connects its buttons to this controller. OpenPvePrepareUI
 * shows buff slots 0 to 3, a sorted reward list built from the level's loot table, the energy cost
 * and the stage progress. It then deselects buffs the player cannot pay for. Buff toggles and the
 * random buff purchase go through PvEManager, whose callbacks update the screen. Starting compares
 * energy with the level cost and either opens the partner list or offers a jump to the mall's
 * energy item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;

public class PvePrepareController
{
    /// <summary>
    /// Created on the first read of Instance, so every delegate assigned to the UI handles targets
    /// this one object.
    /// </summary>
    private static PvePrepareController _instance;

    private static PvePrepareController Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PvePrepareController();
            return _instance;
        }
    }

    /// <summary>
    /// Localized text index passed to SetFunctionType as the team panel's title.
    /// </summary>
    private static UInt32 _functionTitleLocalizeIndex = 9955;//挑战

    public static void OpenPvePrepareUI()
    {
        // The screen type is set before any slot, reward or cost, and even when the level data is
        // missing.
        AdventurePrepareHandle.Instance.InitType(AdventurePrepareHandle.StageType.PVE);
        LevelModeAttributeData data = LevelModeAttributeData.GetLevelModeAttribute(PvEManager.CurrentChallengeStage);
        if (data != null)
        {
            // Selection flags and prices for slots 0 to 2 that feed CheckMoneyEnoughUseBuff;
            // unfilled slots stay false and 0 and add nothing.
            bool[] buffStatus = new bool[3];
            UInt64[] buffPrices = new UInt64[3];

            // Recommended item i fills slot i; an ID missing from the item table leaves that slot
            // unset.
            for (int i = 0; i < data.RecommendItems.Count; i++)
            {
                ItemAttributeData itemData;
                if (BaseData<UInt32, ItemAttributeData>.Data.TryGetValue(
                    Convert.ToUInt32(data.RecommendItems[i]),
                    out itemData))
                {
                    buffStatus[i] = PvEManager.GetBuffStatus(i);
                    buffPrices[i] = itemData.Price;
                    AdventurePrepareHandle.Instance.SetBuff(i, itemData, PvEManager.GetBuffStatus(i));
                }
            }

            // Runs after the recommend loop, so when the auto-use-skill item exists it overwrites
            // slot 2 on screen and in both arrays.
            ItemAttributeData autoSkill;
            if (BaseData<UInt32, ItemAttributeData>.Data.TryGetValue(
                ItemAttributeData.AutoUseSkillID,
                out autoSkill))
            {
                buffStatus[2] = PvEManager.GetBuffStatus(2);
                buffPrices[2] = autoSkill.Price;
                AdventurePrepareHandle.Instance.SetBuff(2, autoSkill, PvEManager.GetBuffStatus(2));
            }

            // Slot 3 always shows the current random buff.
            AdventurePrepareHandle.Instance.SetBuff(3, PvEManager.RandomBuff,PvEManager.GetBuffStatus(3));

            //set reward
            List<int> ids = LootAttributeData.GetLootData(data.LootTypeID);
            // Loot IDs with no LootAttributeData entry are logged and skipped, so the reward list
            // can be shorter than the ID list.
            List<LootAttributeData> dataList = new List<LootAttributeData>();
            for (int i = 0; i < ids.Count; i++)
            {
                LootAttributeData loot;
                if (BaseData<int, LootAttributeData>.Data.TryGetValue(ids[i], out loot))
                {
                    dataList.Add(loot);
                }
                else
                    CommonLogger.Warn("[PvePrepareController.OpenPvePrepareUI] can't find attribute data : " + ids[i]);
            }
            // Sorted in place before being copied into the ArrayList that SetReward takes.
            Instance.SortList(dataList);
            AdventurePrepareHandle.Instance.SetReward(new ArrayList(dataList));
            // The cost shown here is the same CostXXX value that StartAdv compares with the
            // player's energy.
            AdventurePrepareHandle.Instance.SetCostEnergy(data.CostXXX);
            // Runs last, after all slots are shown, so any buff it deselects already exists on
            // screen.
            Instance.CheckMoneyEnoughUseBuff(buffStatus, buffPrices);
        }

        // Assigned even when the level data is missing, so the buttons still reach this
        // controller.
        AdventurePrepareHandle.Instance.BuffOnClick = Instance.BuffOnClick;
        AdventurePrepareHandle.Instance.RefreshRandomBuffOnClick = Instance.BuyRandomBuff;
        AdventurePrepareHandle.Instance.StartAdventureOnClick = Instance.StartAdv;

        TeamMemberHandle.Instance.SetArrowVisible(false, 0);
        // Clearing both icon handlers leaves the team members unclickable here; only the troop
        // tabs react.
        TeamMemberHandle.Instance.CharIconsOnClick = null;
        TeamMemberHandle.Instance.EmptyIconsOnClick = null;
        TeamMemberHandle.Instance.TeamTabOnClick = Instance.TeamTabOnClick;
        TeamMemberHandle.Instance.OpenTeamMemberUI(GameNetwork.LocalPlayer.CurrentTroopIndex);
        TeamMemberHandle.Instance.SetFunctionType(_functionTitleLocalizeIndex);
        // Stage progress is set only when the level data exists; otherwise SetStageLevel is not
        // called.
        if (data != null)
            TeamMemberHandle.Instance.SetStageLevel(data.LevelProgress);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Troop switches are ignored until PvEManager reports it is initialised.
    /// </summary>
    private void TeamTabOnClick(int i)
    {
        if (PvEManager.IsInit)
        {
            PvEManager.SetCurrentTroop(i);
        }
    }

    private void BuffOnClick(int index)
    {
        // Slots 0 to 2 toggle through PvEManager, and the screen is updated only inside its
        // callback with the resulting selection.
        if (index != 3)
        {
            PvEManager.ChangeBuffStatus(
                index,
                (bool isSelected) =>
                {
                    AdventurePrepareHandle.Instance.ChangeBuffStatus(index, isSelected);
                });
        }
        else if (!PvEManager.GetBuffStatus(3))
        {
            // An inactive random buff opens the purchase prompt instead of toggling; an active one
            // is only shown as selected.
            BuyRandomBuff();
        }
        else
            AdventurePrepareHandle.Instance.ChangeBuffStatus(3, true);       
    }

    private void BuyRandomBuff()
    {
        // The consume prompt is built from localized message entries plus the random buff price
        // taken from UICommon.
        ConfirmWindowsHandle.ContentFormat formatType = new ConfirmWindowsHandle.ContentFormat(
                                                                                    UIUtil.GetUILocalizeMsg(1631),
                                                                                    UIUtil.GetUILocalizeMsg(1632),
                                                                                    UIUtil.GetUILocalizeMsg(1633),
                                                                                    UIUtil.GetUILocalizeMsg(1624),
                                                                                    null,
                                                                                    UICommon.Instance.RandomBuffPrice.ToString(),
                                                                                    null);

        ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType,
                                                             formatType,
                                                             BuyRandomBuffViewCallBack);
    }

    private void StartAdv()
    {
        // Energy must be at least CostXXX: with a cost of 6, energy 6 opens the partner list,
        // while energy 5 shows a prompt that can lead to the mall.
        if (  Server.Agent.Energy >= LevelModeAttributeData.GetLevelModeAttribute(PvEManager.CurrentChallengeStage).CostXXX  )
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.Partner, false);
            PartnerListHandle.Instance.OpenPartnerListUI();
        }
        else
        {
            ConfirmWindowsHandle.ContentFormat formatType = new ConfirmWindowsHandle.ContentFormat(
                                                                                        UIUtil.GetUILocalizeMsg(9974),
                                                                                        UIUtil.GetUILocalizeMsg(1621),
                                                                                        null,
                                                                                        null,
                                                                                        null,
                                                                                        null,
                                                                                        null);

            // The NoTipsType window shows localized texts and passes the player's answer to
            // CheckJumpToMall.
            ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.NoTipsType,
                                                                 formatType,
                                                                 CheckJumpToMall);
        }
    }

    private void CheckJumpToMall(bool isJump)
    {
        // The prompt is hidden first in both cases; only a confirm opens the mall, focused on the
        // energy item.
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
        if (isJump)
        {
            UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
            ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.EnergyID);
        }
    }

    private void BuyRandomBuffViewCallBack(bool isBuy)
    {
        // The window closes whether or not the player confirmed; after a confirm, slot 3 is
        // updated only when the server replies, in OnReceiveRandomBuff.
        if (isBuy)
        {
            //Request random buff from server first
            PvEManager.GetPveRandomBuffFromServer(OnReceiveRandomBuff);
        }
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    private void OnReceiveRandomBuff()
    {
        // Re-reads the random buff and its status after the server reply, then forces slot 3 to
        // show as selected.
        AdventurePrepareHandle.Instance.SetBuff(3, PvEManager.RandomBuff, PvEManager.GetBuffStatus(3));
        AdventurePrepareHandle.Instance.ChangeBuffStatus(3, true);
    }

    private void SortList(List<LootAttributeData> list)
    {
        // Orders by LootType descending, then by ItemTypeID descending. Example: entries (2, 5),
        // (1, 9) and (2, 7) as (LootType, ItemTypeID) sort to (2, 7), (2, 5), (1, 9).
        list.Sort(delegate(LootAttributeData a, LootAttributeData b)
        {
            if (a.LootType > b.LootType)
                return -1;
            else if (a.LootType == b.LootType)
            {
                if (a.ItemTypeID > b.ItemTypeID)
                    return -1;
                else
                    return 1;
            }
            else
                return 1;
        });
    }

    /// <summary>
    /// Example with slot prices 100, 50 and 30, all selected, and 120 game points: 180 exceeds 120,
    /// so slot 1 is dropped; 130 still exceeds 120, so slot 0 is dropped; 30 fits. A zero sum,
    /// meaning nothing is selected, returns at once.
    /// </summary>
    private void CheckMoneyEnoughUseBuff(bool[] buffStatus, UInt64[] buffPrices)
    {
        UInt64 sumPrice = 0;
        for (int i = 0; i < buffStatus.Length; i++)
        {
            sumPrice += buffStatus[i] ? buffPrices[i] : 0;
        }

        if (sumPrice == 0)
            return;
        if (Server.Agent.GamePoint < sumPrice)
        {
            // Deselection order is slot 1, then slot 0, then slot 2. Each pass clears one local
            // flag and toggles that buff through BuffOnClick, so the recursion ends within three
            // passes.
            if (buffStatus[1]) 
            {
                BuffOnClick(1);
                buffStatus[1] = false;
            }
            else if (buffStatus[0]) 
            {
                BuffOnClick(0);
                buffStatus[0] = false;
            }
            else if (buffStatus[2])
            {
                BuffOnClick(2);
                buffStatus[2] = false;
            }
            CheckMoneyEnoughUseBuff(buffStatus, buffPrices);
        }
    }
}
