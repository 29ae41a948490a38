/*
 * Resolves a SystemError code to message text. TryGetServerErrorMsg first looks in loaded server
 * error data, keyed by the code's int value. Only when that misses does it use the built-in
 * English templates below. TryGetSystemMessage reads a description from system message data, keyed
 * by the code's uint value, and has no built-in fallback. Both methods take one static lock around
 * their lookups. Many templates hold composite-format placeholders such as {0} and {1}, so the
 * returned text is a template, and a string.Format call on it needs one argument per placeholder.
 */
using System.Collections.Generic;
using Zenlebex.Sqs.Common.AttributeDatas;


namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Lookup of messages for system errors.
    /// </summary>
    public class SystemErrorMessage
    {
        /// <summary>
        /// Both lookup methods lock this same object, so a server-error lookup and a system-message
        /// lookup never overlap. Because it is static, that holds across every caller in the
        /// process.
        /// </summary>
        static object _sysMsgLock = new object();

        // Built-in messages used when no server error data is loaded.
        static Dictionary<SystemError, string> _defaultDic = new Dictionary<SystemError, string>
        {
            { SystemError.ErrSetCharAITypeInput, "wrong request. charIDs.Length != AITypes.Length" },
            { SystemError.ErrCharInfoCharNotFound, "char not found! charID={0}" },
            { SystemError.ErrFusionSameChar, "charID1==charID2! char1={0}" },
            { SystemError.ErrFusionChar1NotFound, "charInfo1 not found! char1={0}" },
            { SystemError.ErrFusionChar2NotFound, "charInfo2 not found! char2={0}" },
            { SystemError.ErrFusionChar1InTroop, "charID1 is in troop! charID1={0}" },
            { SystemError.ErrFusionChar2InTroop, "charID2 is in troop! charID2={0}" },
            { SystemError.ErrFusionCharGetTableDataFailed, "{0}" },
            { SystemError.ErrFusionCharMoneyNotEnough, "not enough gamePoint!" },
            { SystemError.ErrFusionCharDbFailed, "{0}" },
            { SystemError.ErrEnhanceCharNotFound, "enhanceCharInfo not found! enhanceCharID={0}" },
            { SystemError.ErrConsumCharNotFound, "consumeCharInfo not found! consumeCharID={0}" },
            { SystemError.ErrEnhanceGetTableDataFailed, "{0}" },
            { SystemError.ErrEnhanceMoneyNotEnough, "not enough money! currentMoney={0} consumeMoney={1}" },
            { SystemError.ErrConsumCharRemoveFailed, "{0}" },
            { SystemError.ErrFriendInviteDbFailed, "{0}" },
            { SystemError.ErrFriendAcceptDbFailed, "{0}" },
            { SystemError.ErrFriendDeleteDbFailed, "{0}" },
            { SystemError.ErrTickLevelPassTicketNotEnough, "item pass level ticket not enough." },
            { SystemError.ErrTickLevelCannotEnter, "cannot play the level = {0}" },
            { SystemError.ErrTickLevelGetTableDataFailed, "{0}" },
            { SystemError.ErrTickLevelEventNotClear, "needEvent not cleared! needEvent={0}" },
            { SystemError.ErrTickLevelNotEnoughEnergy, "not enough energy!" },
            { SystemError.ErrTickLevelInvalidLevelID, "level id = {0} not found!" },
            { SystemError.ErrTickLevelGetEndLevelInfoFailed, "{0}" },
            { SystemError.ErrTickLevelGetRewardFailed, "{0}" },
            { SystemError.ErrLevelBuffRandBuffFailed, "Rand buff item failed" },
            { SystemError.ErrLevelBufRandedBuffItemNotFound, "cannot found itemID = {0}" },
            { SystemError.ErrLevelBufNotEnoughMoney, "game point not enough using buff. item.price = {0}  game point = {1}" },
            { SystemError.ErrLevelCannotEnterLevel, "cannot play the level = {0}" },
            { SystemError.ErrLevelGetStartInfoFailed, "{0}" },
            { SystemError.ErrLevelStartLevelNotEnoughMoney, "game point not enough to start game. current_game_point = {0} need_game_point = {1}" },
            { SystemError.ErrLevelStartLevelNotEnoughEnergy, "not enough energy!" },
            { SystemError.ErrLevelStartLevelAssitFriendFailed, "{0}" },
            { SystemError.ErrLevelEndLevelFailed, "CurrentQuest==0! Start new quest first!" },
            { SystemError.ErrLevelEndLevelGetInfoFailed, "{0}" },
            { SystemError.ErrLevelEndGetTroopInfoFailed, "troopInfo not found! CurrentTroopIndex={0}" },
            { SystemError.ErrLevelEndTroopChar0NotFound, "char0 not found! TroopPos0={0}" },
            { SystemError.ErrLevelEndGetRewardFailed, "{0}" },
            { SystemError.ErrMailBoxRecItemNotExist, "Item({0}) not exist" },
            { SystemError.ErrMailBoxNotEnoughCapacityItemBag, "Not enough capacity of item bag" },
            { SystemError.ErrMailBoxNotEnoughCapacityCharBag, "Not enough capacity of char bag" },
            { SystemError.ErrMailBoxNotEnoughCapacityEquipBag, "Not enough capacity of equip bag" },
            { SystemError.ErrMailBoxAddItemToDbFailed, "Failed to recieve item from mail box" },
            { SystemError.ErrMailBoxAddAllItemToDbFailed, "Failed to recieve all item from mail box" },
            { SystemError.ErrMallBuyItemCategoryNotExist, "invalid category({0})" },
            { SystemError.ErrMallInvalidItemTypeIDInMallData, "invalid item_mall_id({0})" },
            { SystemError.ErrMallInvalidItemTypeIDInItemData, "cannot found item itemTypeID({0}), category({1})" },
            { SystemError.ErrMallItemNotOnSellTime, "The item does not sell(not selling time). itemMallID({0})" },
            { SystemError.ErrMallMoneyItemIDFailed, " item is not game point table_category = {0} itemTypeID = {1}, category = {2}" },
            { SystemError.ErrPvPOpponentIDZero, "opponent member id cannot be zero." },
            { SystemError.ErrPvPOpponentIDEqualSelfID, "Cannot charllenge yourself!" },
            { SystemError.ErrPvPDuplicateStart, "Duplicate PvP Start request!" },
            { SystemError.ErrPvPNotEnoughChallengeTimes, "It's not enough PVP challenging times." },
            { SystemError.ErrPvPWaitCDTime, "It cannot play. Check your cd times. remain_time = {0}" },
            { SystemError.ErrPvPOutOfEndTime, "It's out of pvp end time" },
            { SystemError.ErrPvPGetRankFailed, "PvP ranking data not ready." },
            { SystemError.ErrTroopReqIndexNotFound, "troop not found! index = {0}" },
            { SystemError.ErrTroopSetIndexNotFound, "index not found! index={0}" },
            { SystemError.ErrTroopSetWrongChar0, "wrong pos 0! char0={0} char1={1} char2={2}" },
            { SystemError.ErrTroopSetWrongChar1, "wrong pos 1! char0={0} char1={1} char2={2}" },
            { SystemError.ErrTroopSetWrongChar2, "wrong pos 2! char0={0} char1={1} char2={2}" },
            { SystemError.ErrTroopSetCurrentTroop, "Invalid index! index={0} MaxTroopAmount={1}" },
            { SystemError.ErrNetworkDisconnect, "Network Disconnect!" },
            { SystemError.ErrStartInfChlCannotEnterGame, "Cannot enter inifinite challenge level_id={0}" },
            { SystemError.ErrStartInfChlMoneyNotEnough, "not enough money! currentMoney={0} consumeMoney={1}" },
            { SystemError.ErrStartInfChlNotEnoughPlayTimes, "not enough play times." },
            { SystemError.ErrEndInfChlFailed, "CurrentQuest==0! Start new quest first!" },
            { SystemError.ErrResetInfChlFailed, "Reset Inifinite Challenge wave record failed, invalid levelid={0}" },
            { SystemError.ErrLessMinTimeWave, "The minimum ic player time is {0} seconds. current_time = {1}" },
            { SystemError.ErrEndInfChlInvalidWave, "Invalid end wave = {0}" },
            { SystemError.ErrUpgradeInvalidCountMaterial, "Invalid count of material characters. count = {0}" },
            { SystemError.ErrUpgradeMainCharNotExist, "The main upgrading character is not exist. char_id = {0}" },
            { SystemError.ErrUpgradeMaterialCharNotExist, "The upgrading material character is not exist. char_id = {0}" },
            { SystemError.ErrUpgradeMaterialCharInTroop, "The upgrading material  character is in the troop char_id = {0}" },
            { SystemError.ErrUpgradeFailedGetExpMoney, "Failure to get the necessary  upgrading data of money & exp" },
            { SystemError.ErrUpgradeFailedRemoveChars, "Failure remove characters. {0}" },
            { SystemError.ErrUpgradeFailedGetCharData, "Failure getting data from character table char_type_id = {0}" },
            { SystemError.ErrUpgradeFailedGetTableData, "Failure getting upgrade table data. quality = {0} enhance_lv={1}" },
            { SystemError.ErrUpgradeFailedInvalidMainCharLv, "Invalid main character level = {0}" },
            { SystemError.ErrUpgradeFailedVIPLv, "Failure player vip level = {0}" },
            { SystemError.ErrUpgradeMoneyNotEnough, "not enough money! currentMoney={0} consumeMoney={1}" },
            { SystemError.ErrUpgradeCharAlreadyMaxEnhanceLv, "main character already achieve max enhace level." },
            { SystemError.ErrEvolveCharNotExist, "Evolving character does not exist. char_id = {0}" },
            { SystemError.ErrEvolveFailedGetCharData, "Failure getting the character data. char_id = {0}" },
            { SystemError.ErrEvolveInvalidCharLv, "Invalid main character level = {0} need_level={1}" },
            { SystemError.ErrEvolveFailedVIPLv, "Failure player vip level = {0} need level = {1}" },
            { SystemError.ErrEvolveAreadyMaxEvoLv, "The Character is already achieve max evolution quality(star) = {0}" },
            { SystemError.ErrEvolveFailedGetEvoData, "Failure getting evolution data. evo_id = {0} quality(star) = {1}" },
            { SystemError.ErrEvolveNotEnoughMoney, "not enough money! currentMoney={0} consumeMoney={1}" },
            { SystemError.ErrEvolveItemNotEnough, "The necessary items for evolving is not enough. item_type_id = {0} need = {1} current={2}" },
            { SystemError.ErrEvolveFailedProcedure, "Failure of evolving db procedure" },
            { SystemError.ErrEvoleFailedGetEvoCharData, "Failed to get evolution character data. evo_char_type_id = {0}" },
            { SystemError.ErrSellCannotFoundCharInfo, "Cannot found the character. char_id = {0}" },
            { SystemError.ErrSellCannotFoundCharData, "Cannot found character attribute data. char_id = {0} char_type_id = {1}" },
            { SystemError.ErrSellCharInTroop, "character in troop. char_id = {0}" },
            { SystemError.ErrSellFailedRemoveChar, "Failure remove character. char_id = {0} msg = {1}" },
            { SystemError.ErrSellFailedRemoveCharEquip, "Failure remove the equipment of character. char_id = {0}" },
            { SystemError.ErrSellCannotFoundItemInfo, "Cannot found item. item_id = {0}" },
            { SystemError.ErrSellCannotFoundItemData, "Cannot found item attribute data. item_id = {0}, item_type_id = {1}" },
            { SystemError.ErrSellFailedRemoveItem, "Failure remove item. item_id = {0}" },
            { SystemError.ErrSellCannotFoundEquipInfo, "Cannot found equip. euip_id = {0}" },
            { SystemError.ErrSellCannotFoundEquipData, "Cannot found equip attribute data. euip_id = {0} equip_type_id = {1}" },
            { SystemError.ErrSellEquipHasOwnerChar, "Failure selling equipment. equip_id = {0} owner character id = {1}" },
            { SystemError.ErrSellFailedRemoveEquip, "Failure remove equipment. equip_id = {0}" },
            { SystemError.ErrEquipMountNotExistEquip, "Not exist equip. equip_id = {0}" },
            { SystemError.ErrEquipUnMountEquipFailed, "Failed unmount equip. {0}" },
            { SystemError.ErrEquipCannotGetEquipAttribute, "Cannot get equip attribute data equip_id = {0} equip_type_id = {1}" },
            { SystemError.ErrEquipMountHasOwnerChar, "Mount equipment already has owner character. char_id = {0} org_owner_char_id = {1}" },
            { SystemError.ErrEquipMountEquipFailed, "Failed mount equip. {0}" },
            { SystemError.ErrEquipBothCharIDEquipIDZero, "Both char_id & equip_owner_char_id is zero." },
            { SystemError.ErrRevivalMallPointNotEnough, "Failed revive. Not enough mall point. current={0} consume={1}" },
            { SystemError.ErrWBFailSetRatingNotStartGame, "Failed to set world boss rating. Start the game first!" },
            { SystemError.ErrWBFailSetRatingLessMinTimeSpan, "Failed to set world boss rating. Less than the minimun time spane({0})" },
            { SystemError.ErrWBFailSetRating, "{0}" },
            { SystemError.ErrWBFailStart, "{0}" },
            { SystemError.ErrWBStartWBMoneyNotEnough, "not enough money! currentMoney={0} consumeMoney={1}" },
            { SystemError.ErrWBStartNotEnoughPlayTimes, "There's not enough times to playing world boss game." },
            { SystemError.ErrMallCannotFoundDailyItem, "Can not found daily mall item. item_mall_id = {0}" },
            { SystemError.ErrMallDailyItemSoldOut, "The item is sold out today. item_mall_id = {0}" },
            { SystemError.ErrMallNotEnoughGamePoint, "Not enough game point! current = {0} consume = {1}" },
            { SystemError.ErrMallNotEnoughMallPoint, "Not enough mall point! current = {0} consume = {1}" },
            { SystemError.ErrMallNotEnoughFriendPoint, "Not enough friend point! current = {0} consume = {1}" },
            { SystemError.ErrMallNotEnoughCurrency, "Not enough currency items item_type_id = {0} current = {1} consume = {2}" },
            { SystemError.ErrMallDeleteItemFailed, "Failure to delete items. item_type_id = {0}" },
            { SystemError.ErrMallInvalidIDInEquipData, "cannot found equipment equipID({0})" },
            { SystemError.ErrMallFailedAddItem, "Failure to add items" },
            { SystemError.ErrMallBuy, "{0}" },
            { SystemError.ErrMallNotFoundLotteryData, "Cannot found lottery data. item_mall_id = {0}" },
            { SystemError.ErrMallFailedRandLottery, "Failed to random lottery items. item_mall_id = {0}" },
            { SystemError.ErrPvPFailedAddPvPTimesAlreadyMaxTimes, "Failed to increase pvp playing times. It is already reached maxmimun playing times." },
            { SystemError.ErrPvPIncPvPTimesTicketNotEnough, "Failed to increase pvp playing times. The increasing tickets is not enough." },
            { SystemError.ErrPvPFailedGetPvPTimesTicket, "The PvP increasing playing times tickets were not enough." },
            { SystemError.ErrPvPFailedDeleteTicket, "Failed to delete ticket." },
            { SystemError.ErrPvPResetCDTimesTicketNotEnough, "The PvP reseting cd time tickets were not enough." },
            { SystemError.ErrPvPRankChallengeTicketNotEnough, "The PvP rank challenging tickets were not enough." },
            { SystemError.ErrMailBoxLootManager, "The mail box recieve one row failed. err = {0}" },
            { SystemError.ErrPvPCDTimeAlreadyZero, "The pvp cd time is already zero." },
            { SystemError.ErrPresentFriendPointNotGetFriend, "Failed to present friend point. Can not find the friend({0})." },
            { SystemError.ErrPresentFriendPointFinishedToDay, "Already presented the friend({0}) today." },
            { SystemError.ErrAchieveInput, "The size of special achievement condition types and values was not the same." },
            { SystemError.ErrAchieveNotFoundIDVal, "Cannot found condition id and value." },
            { SystemError.ErrMissionNotFoundMissionID, "Cannot found mission id." },
            { SystemError.ErrMissionUpdateCondiLen, "Wrong updating condition length." },
            { SystemError.ErrMissionNotFoundIDVal, "Cannot found condition id and value." },
            { SystemError.ErrMissionIDIsNull, "The mission ids is null." },
            { SystemError.ErrMissionCondiIDIsNull, "Mission condition ids is null." },
            { SystemError.ErrFriendList, "{0}" },
            { SystemError.ErrCharComposeNotCharFound, "charInfo not found! char={0}" },
            { SystemError.ErrCharComposeNotFoundComposeInfo, "cannot found characters composed information. char1_star={0} char2_star={1}" },
            { SystemError.ErrCharComposeSameCharacters, "The input characters cannot be the same char1={0} char2={1}" },
            { SystemError.ErrCharComposeNotFoundStarOfChar, "Cannot found the star({0}) character in the character attribute data." },
            { SystemError.ErrCharComposeFailedRandChara, "Failed to get the random composed character." },
            { SystemError.ErrCharComposeSQLFailed, "Failed to compose character" },
            { SystemError.ErrCharComposeNotFoundParamData, "Cannot get parameter attribute data" },
            { SystemError.ErrCharComposeInvalidLv, "The composed character not reach level. char_id={0} char_level={1} need_level={2}" },
            { SystemError.ErrCharComposeInvalidEnhanceLv, "The composed character not reach enhance level. char_id={0} char_level={1} need_level={2}" },
            { SystemError.ErrPveRewardAgainNotEnoughTimes, "It's not enough drawing times. r={0}" },
        };

        /// <summary>
        /// Gets the server error message; falls back to the built-in message.
        /// </summary>
        public static bool TryGetServerErrorMsg(SystemError key, out string serverMsg)
        {
            // Set by whichever source answers. It also gates the second lookup, so the built-in
            // text is consulted only when the loaded server data has no entry for the key.
            bool found = false;
            // Out parameters must be assigned before return. This value is always replaced below:
            // by the server message on a hit, or by the built-in lookup otherwise, which leaves
            // null when the key is missing there too.
            serverMsg = string.Empty;

            // The server check and the built-in check run under one lock, so they happen as a
            // single step with respect to TryGetSystemMessage.
            lock (_sysMsgLock)
            {
                ServerErrorAttributeData errorData;
                // Server error data is keyed by the enum's value cast to int. For example, a
                // member whose numeric value is 5 reads the entry stored under key 5.
                if (ServerErrorAttributeData.TryGetValue((int)key, out errorData))
                {
                    // A server entry wins even when the built-in dictionary also has one, so
                    // loaded data overrides the default text for the same code.
                    serverMsg = errorData.Message;
                    found = true;
                }

                // The !found test short-circuits, so a server hit is never overwritten here. When
                // both sources miss, Dictionary.TryGetValue sets serverMsg to null, not
                // string.Empty, and the method returns false. The result must therefore be checked
                // before the text is used.
                if (!found && _defaultDic.TryGetValue(key, out serverMsg))
                {
                    found = true;
                }
            }

            // True when either source held the key. For example, ErrPvPOpponentIDZero with no
            // server entry returns true and the built-in text "opponent member id cannot be
            // zero.". ErrEnhanceMoneyNotEnough returns a template with two placeholders, {0} for
            // current money and {1} for the cost.
            return found;
        }

        /// <summary>
        /// Gets the system message description.
        /// </summary>
        public static bool TryGetSystemMessage(SystemError key, out string systemMessage)
        {
            // Follows the pattern of TryGetServerErrorMsg but with a single source, so a miss
            // keeps the empty string set below and returns false.
            bool found = false;
            systemMessage = string.Empty;

            // Uses the same lock as TryGetServerErrorMsg.
            lock (_sysMsgLock)
            {
                SystemMessageAttributeData messageData;
                // System message data is keyed by the enum value cast to uint, unlike the int key
                // used for server error data.
                if (SystemMessageAttributeData.TryGetValue((uint)key, out messageData))
                {
                    // Takes the entry's Description field as the returned text.
                    systemMessage = messageData.Description;
                    found = true;
                }
            }

            // False means no system message entry exists for the code. systemMessage is then
            // string.Empty, never null.
            return found;
        }
    }
}
