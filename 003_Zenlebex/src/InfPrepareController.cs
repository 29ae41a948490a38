/*
 * Fills the shared adventure-preparation screen for an infinite-mode challenge level and connects
 * its buttons back to this controller. OpenInfPrepareUI reads buff items from the level data and
 * item tables. It shows them in slots 0 to 2, with the random buff in slot 3, and points the boss
 * panel at the first mob. It then deselects buffs the player cannot pay for. Buff toggles go
 * through InfiniteManager, whose callback updates the screen, and buying the random buff runs a
 * confirm window, a server request and a slot 3 refresh in that order.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework.Logging;

public class InfPrepareController
{
    /// <summary>
    /// Created on the first read of Instance and never reset here, so every delegate handed to the
    /// UI handles targets this one object.
    /// </summary>
    private static InfPrepareController _instance;

    private static InfPrepareController Instance
    {
        get
        {
            if (_instance == null)
                _instance = new InfPrepareController();
            return _instance;
        }
    }

    /// <summary>
    /// Localized text index passed to SetFunctionType as the team panel's title.
    /// </summary>
    private static UInt32 _functionTitleLocalizeIndex = 9947;//挑战

    public static void OpenInfPrepareUI(LevelModeAttributeData data)
    {
        if (data != null)
        {
            // Selection flags and prices for slots 0 to 2, later summed by
            // CheckMoneyEnoughUseBuff; slot 3, the random buff, is not counted there. Slots that
            // are never filled stay false and 0, so they add nothing to the sum.
            bool[] buffStatus = new bool[3];
            UInt64[] buffPrices = new UInt64[3];

            // Recommended item i goes into slot i, matching the array index; an item missing from
            // the item table leaves its slot unset on screen and in both arrays.
            for (int i = 0; i < data.RecommendItems.Count; i++)
            {
                ItemAttributeData itemData;
                if (BaseData<UInt32, ItemAttributeData>.Data.TryGetValue(
                    Convert.ToUInt32(data.RecommendItems[i]),
                    out itemData))
                {
                    buffStatus[i] = InfiniteManager.GetBuffStatus(i);
                    buffPrices[i] = itemData.Price;
                    AdventurePrepareHandle.Instance.SetBuff(i, itemData, InfiniteManager.GetBuffStatus(i));
                }
            }

            // The random buff always occupies slot 3, whatever the level recommends.
            AdventurePrepareHandle.Instance.SetBuff(3, InfiniteManager.RandomBuff, InfiniteManager.GetBuffStatus(3));
            InfiniteManager.CurrentChallengeStage = data.LevelIndex;
            AdventurePrepareHandle.Instance.InitType(AdventurePrepareHandle.StageType.Challenge);

            // Runs after the recommend loop, so when the auto-use-skill item exists it overwrites
            // slot 2 on screen and in both arrays.
            ItemAttributeData autoSkill;
            if (BaseData<UInt32, ItemAttributeData>.Data.TryGetValue(
                ItemAttributeData.AutoUseSkillID,
                out autoSkill))
            {
                buffStatus[2] = InfiniteManager.GetBuffStatus(2);
                buffPrices[2] = autoSkill.Price;
                AdventurePrepareHandle.Instance.SetBuff(2, autoSkill, InfiniteManager.GetBuffStatus(2));
            }

            // Only the first mob ID is shown as the boss; an empty list or a missing character
            // entry logs a warning and SetBoss is not called.
            if (data.MobCharIDs.Count > 0)
            {
                CharactersAttributeData bossData;
                if (BaseData<UInt32, CharactersAttributeData>.Data.TryGetValue(Convert.ToUInt32(data.MobCharIDs[0]), out bossData))
                    AdventurePrepareHandle.Instance.SetBoss(bossData);
                else
                    CommonLogger.Warn("[InfPrepareController.OpenInfPrepareUI] can't find Char attribute data : " + data.MobCharIDs[0]);
            }
            else
                CommonLogger.Warn("[InfPrepareController.OpenInfPrepareUI] MobIDs count = 0");

            // Runs after every slot has been set, so any buff it deselects already exists on
            // screen.
            Instance.CheckMoneyEnoughUseBuff(buffStatus, buffPrices);
        }
        else
            CommonLogger.Warn("[InfPrepareController.OpenWBPrepareUI] LevelMode can't be null");
        
        // These callbacks are assigned even when data is null, so buff, refresh and start clicks
        // still reach this controller.
        AdventurePrepareHandle.Instance.BuffOnClick = Instance.BuffOnClick;
        AdventurePrepareHandle.Instance.RefreshRandomBuffOnClick = Instance.BuyRandomBuff;
        AdventurePrepareHandle.Instance.StartAdventureOnClick = Instance.StartAdv;

        TeamMemberHandle.Instance.SetArrowVisible(false, 0);
        // Clearing both icon handlers leaves the team members unclickable on this screen; only the
        // troop tabs react.
        TeamMemberHandle.Instance.CharIconsOnClick = null;
        TeamMemberHandle.Instance.EmptyIconsOnClick = null;
        TeamMemberHandle.Instance.TeamTabOnClick = Instance.TeamTabOnClick;
        TeamMemberHandle.Instance.OpenTeamMemberUI(GameNetwork.LocalPlayer.CurrentTroopIndex);
        TeamMemberHandle.Instance.SetFunctionType(_functionTitleLocalizeIndex);
        TeamMemberHandle.Instance.SetStageLevel(string.Empty);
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
        // Slots 0 to 2 toggle through InfiniteManager, and the screen is updated only inside its
        // callback, using the resulting selection.
        if (index != 3)
        {
            InfiniteManager.ChangeBuffStatus(
                index,
                (bool isSelected) =>
                {
                    AdventurePrepareHandle.Instance.ChangeBuffStatus(index, isSelected);
                });
        }
        else if (!InfiniteManager.GetBuffStatus(3))
        {
            // An inactive random buff is not switched on directly: clicking it opens the purchase
            // prompt, while an active one is just shown as selected.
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
        InfiniteManager.EnterGame();
        
    }

    private void BuyRandomBuffViewCallBack(bool isBuy)
    {
        // The window is hidden whether or not the player confirmed; after a confirm, slot 3 is
        // updated only when the server replies, in OnReceiveRandomBuff.
        if (isBuy)
        {
            //Request random buff from server first
            InfiniteManager.GetInfRandomBuffFromServer(OnReceiveRandomBuff);
        }
        ConfirmWindowsHandle.Instance.HideConfirmWindowsUI();
    }

    private void OnReceiveRandomBuff()
    {
        // Re-reads the random buff and its status after the server reply, then forces slot 3 to
        // show as selected.
        AdventurePrepareHandle.Instance.SetBuff(3, InfiniteManager.RandomBuff, InfiniteManager.GetBuffStatus(3));
        AdventurePrepareHandle.Instance.ChangeBuffStatus(3, true);
    }

    /// <summary>
    /// Example with slot prices 100, 50 and 30, all selected, and 120 game points: the sum 180
    /// exceeds 120, so slot 1 is dropped; 130 still exceeds 120, so slot 0 is dropped; 30 fits, and
    /// the recursion stops.
    /// </summary>
    private void CheckMoneyEnoughUseBuff(bool[] buffStatus, UInt64[] buffPrices)
    {
        UInt64 sumPrice = 0;
        for (int i = 0; i < buffStatus.Length; i++)
        {
            sumPrice += buffStatus[i] ? buffPrices[i] : 0;
        }

        // A zero sum means nothing is selected, which also ends the recursion.
        if (sumPrice == 0)
            return;
        if (Server.Agent.GamePoint < sumPrice)
        {
            // Deselection order is slot 1, then slot 0, then slot 2. Each pass clears one local
            // flag and toggles that buff through BuffOnClick, so the sum shrinks and the recursion
            // ends within three passes.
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
