/*
 * Prepares the world boss pre-battle screen. It reads the current boss level's data and fills the
 * preparation panel with the two recommended buffs, the random buff in slot 3 and the boss. It
 * then wires click handlers on the preparation and team panels to a lazily created singleton. Buff
 * clicks go through WorldBossManager, whose callbacks update the panel, and the random buff is
 * bought through a confirm window and a server request. Selected buffs the player cannot afford
 * are deselected before the handlers are wired.
 */
using Zenlebex.Sqs.Common.AttributeDatas;
using System;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;

public class WBPrepareController
{
    /// <summary>
    /// Created on first read of Instance, so every handler that OpenWBPrepareUI binds points at
    /// this one object.
    /// </summary>
    private static WBPrepareController _instance;

    public WBPrepareController()
    {

    }

    /// <summary>
    /// Localize index passed to SetFunctionType as the team panel's function title.
    /// </summary>
    private static uint _functionTitleLocalizeIndex = 9950;

    /// <summary>
    /// WBPrepareController單例
    /// </summary>
    private static WBPrepareController Instance
    {
        get
        {
            if (_instance == null)
                _instance = new WBPrepareController();
            return _instance;
        }
    }

    public static void OpenWBPrepareUI()
    {
        AdventurePrepareHandle.Instance.InitType(AdventurePrepareHandle.StageType.WB);

        LevelModeAttributeData levelModeAttributeData = LevelModeAttributeData.GetLevelModeAttribute(WorldBossManager.CurrentWBInfoData.LevelIndex);
        if (levelModeAttributeData != null)
        {
            // Slots 0 and 1 hold each recommended buff's selected state and price for the
            // affordability check. A slot whose item is not found stays false and 0, so it adds
            // nothing to the total.
            bool[] buffStatus = new bool[2];
            ulong[] buffPrices = new ulong[2];
            for (int i = 0; i < levelModeAttributeData.RecommendItems.Count; i++)//強制兩個bufff
            {
                ItemAttributeData data;
                if (BaseData<uint, ItemAttributeData>.Data.TryGetValue(Convert.ToUInt32(levelModeAttributeData.RecommendItems[i]), out data))
                {
                    buffStatus[i] = WorldBossManager.GetBuffStatus(i);
                    buffPrices[i] = data.Price;
                    AdventurePrepareHandle.Instance.SetBuff(i, data, WorldBossManager.GetBuffStatus(i));
                }
            }
            // Slot 3 is the random buff. It is set outside the loop and is not part of the
            // affordability check.
            AdventurePrepareHandle.Instance.SetBuff(3, WorldBossManager.RandomBuff, WorldBossManager.GetBuffStatus(3));

            if (levelModeAttributeData.MobCharIDs.Count > 0)
            {
                MobsAttributeData data;
                // Only the first mob ID is shown as the boss.
                if (BaseData<uint, MobsAttributeData>.Data.TryGetValue(Convert.ToUInt32(levelModeAttributeData.MobCharIDs[0]), out data))
                {
                    AdventurePrepareHandle.Instance.SetBoss(data);
                }
                else
                {
                    CommonLogger.Warn("[WBPrepareController.OpenWBPrepareUI] can't find Mobs attribute data : " + levelModeAttributeData.MobCharIDs[0]);
                }
            }
            else
            {
                CommonLogger.Warn("[WBPrepareController.OpenWBPrepareUI] MobIDs count = 0");
            }
            // Runs only when level data exists, so a missing level skips the money check.
            Instance.CheckMoneyEnoughUseBuff(buffStatus, buffPrices);
        }
        else
        {
            CommonLogger.Warn("[WBPrepareController.OpenWBPrepareUI] can't find LevelMode attribute data : " + WorldBossManager.CurrentWBInfoData.LevelIndex);
        }

        AdventurePrepareHandle.Instance.BuffOnClick = Instance.BuffOnClick;
        AdventurePrepareHandle.Instance.RefreshRandomBuffOnClick = Instance.BuyRandomBuff;
        AdventurePrepareHandle.Instance.StartAdventureOnClick = Instance.StartAdv;

        // The arrow is hidden and character icon clicks are cleared, so only tab switches react on
        // the team panel here.
        TeamMemberHandle.Instance.SetArrowVisible(false, 0);
        TeamMemberHandle.Instance.CharIconsOnClick = null;
        TeamMemberHandle.Instance.EmptyIconsOnClick = null;
        TeamMemberHandle.Instance.TeamTabOnClick = Instance.TeamTabOnClick;
        TeamMemberHandle.Instance.OpenTeamMemberUI(GameNetwork.LocalPlayer.CurrentTroopIndex);
        TeamMemberHandle.Instance.SetFunctionType(_functionTitleLocalizeIndex);
        TeamMemberHandle.Instance.SetStageLevel(string.Empty);
    }

    private void TeamTabOnClick(int i)
    {
        if (PvEManager.IsInit)
        {
            PvEManager.SetCurrentTroop(i);
        }
    }

    private void BuffOnClick(int index)
    {
        // For slot 3, an inactive random buff opens the purchase window, while an active one is
        // only marked selected in the panel.
        if (index == 3)
        {
            if (WorldBossManager.GetBuffStatus(3) == false)
            {
                BuyRandomBuff();
            }
            else
            {
                AdventurePrepareHandle.Instance.ChangeBuffStatus(3, true);
            }
        }
        else
        {
            // The panel is updated only through the manager's callback, using the state the
            // manager reports.
            WorldBossManager.ChangeBuffStatus(index,
                (isSelected) =>
                {
                    AdventurePrepareHandle.Instance.ChangeBuffStatus(index, isSelected);
                });
        }
    }

    /// <summary>
    /// 購買隨機Buff
    /// </summary>
    private void BuyRandomBuff()
    {
        ConfirmWindowsHandle.ContentFormat format = new ConfirmWindowsHandle.ContentFormat(
            UIUtil.GetUILocalizeMsg(1631),
            UIUtil.GetUILocalizeMsg(1632),
            UIUtil.GetUILocalizeMsg(1633),
            UIUtil.GetUILocalizeMsg(1624),
            null,
            UICommon.Instance.RandomBuffPrice.ToString(),
            null);

        ConfirmWindowsHandle.Instance.OpenConfirmWindowsUI(ConfirmWindowsHandle.ConfirmWindowType.ConsumeTipsType, format, BuyRandomBuffViewCallBack);
    }

    /// <summary>
    /// 開始闖關
    /// </summary>
    private void StartAdv()
    {
        WorldBossManager.EnterGame();
    }

    /// <summary>
    /// 購買隨機BUFFView回調
    /// </summary>
    /// <param name="isBuy"></param>
    private void BuyRandomBuffViewCallBack(bool isBuy)
    {
        if (isBuy == true)
        {
            // OnReceiveRandomBuff runs only after the server answers. The window is hidden whether
            // or not the player bought.
            WorldBossManager.GetWBRandomBuffFromServer(OnReceiveRandomBuff);
        }

        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    /// <summary>
    /// 有隨機BUFF時的回調
    /// </summary>
    private void OnReceiveRandomBuff()
    {
        // Refreshes slot 3 with the newly received buff, then shows it as selected.
        AdventurePrepareHandle.Instance.SetBuff(3, WorldBossManager.RandomBuff, WorldBossManager.GetBuffStatus(3));
        AdventurePrepareHandle.Instance.ChangeBuffStatus(3, true);
    }

    private void CheckMoneyEnoughUseBuff(bool[] buffStatus, ulong[] buffPrices)
    {
        // Sum of the prices of the currently selected buffs.
        ulong status = 0;
        for (int i = 0; i < buffStatus.Length; i++)
        {
            status = status + (buffStatus[i] == true ? buffPrices[i] : 0);
        }

        // Nothing is selected, or everything selected is free, so there is nothing to check.
        if (status == 0)
            return;

        if (Server.Agent.GamePoint < status)
        {
            // Buff 1 is dropped before buff 0, and each pass drops at most one before recursing.
            // It stops once the total is zero or affordable. For example, with prices 100 and 200
            // both selected and 250 points, the total of 300 is too high, so buff 1 is dropped and
            // the remaining 100 fits.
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
            CheckMoneyEnoughUseBuff(buffStatus, buffPrices);
        }
    }
}
