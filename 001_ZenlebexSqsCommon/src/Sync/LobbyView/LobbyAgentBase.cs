/*
 * Defines the lobby agent's synced player state and the full set of RPCs it can exchange, all on
 * top of SyncEntityBase. Player values live in protected fields tagged with a Prop byte ID and are
 * read and written through matching virtual properties. Each RPC has an ID in the RPC enum, an
 * empty virtual On handler tagged with that ID through EntityRPC, and, in almost every case, a
 * public Send method that passes the same ID and its arguments in order to the base SendRPC.
 * Subclasses override the handlers for the messages they receive. The enums number their members
 * by position, so any party that stores or exchanges these IDs depends on their order staying
 * fixed.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework.SyncEntityFramework;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Sqs.Common.Sync.LobbyView
{
	/// <summary>
	/// The class passes itself as the first type argument of SyncEntityBase, so the base is
	/// specialised on this exact agent type. TPeer must be a reference type that implements
	/// ISyncPeer of itself, and TView must derive from SyncViewBase over that same TPeer, which
	/// keeps the peer and view types matched across the hierarchy.
	/// </summary>
	public class LobbyAgentBase<TPeer, TView> : SyncEntityBase<LobbyAgentBase<TPeer, TView>, TPeer, TView>
		where TPeer : class, ISyncPeer<TPeer>
		where TView : SyncViewBase<TPeer>
	{
		/// <summary>
		/// Byte-backed IDs for the synced fields below. No member has an explicit value, so each ID
		/// is its position counted from zero: MemberID is 0, Energy is 5, MaxEquipAmount is 14 and
		/// WBRemainCount is 20. Inserting or reordering a member renumbers every member after it,
		/// which would tag fields with different IDs.
		/// </summary>
		public enum Prop : byte
		{
			MemberID,
			Nickname,
			GamePoint,
			MallPoint,
			FriendPoint,
			Energy,
			EnergyRecoveryTime,
			CurrentTroopIndex,
			MaxTroopAmount,
			RankExp,
			VIPLv,
			MaxFriendAmount,
			PvPRemainCount,
			PvPCDTime,
            MaxEquipAmount,
            MaxCharAmount,
            MaxMaterialAmount,
            MaxInfChlPlayCount,
            InfChlRemainCount,
            MaxWBPlayCount,
            WBRemainCount,
			Revival,
		}

        /// <summary>
        /// Int-backed RPC IDs. GMCommand is pinned to int.MaxValue and ServerException restarts the
        /// count at 0, so every later member counts up from there: ReqTroopInfo is 1, ReqCharInfo
        /// is 5, ReqStartLevel is 19 and ReqPvPStart is 55. The trailing numbers in the list are
        /// checkpoints of that count, so any member added other than at the end shifts every ID
        /// after it.
        /// </summary>
        public enum RPC : int
        {
            /// <summary>
            /// GMCommand is listed first but holds int.MaxValue, which keeps it out of the
            /// sequential range. If the explicit 0 on the next member were removed, that member
            /// would need int.MaxValue + 1, which does not fit in int, and the enum would not
            /// compile.
            /// </summary>
            GMCommand = int.MaxValue,
            ServerException = 0,
            ReqTroopInfo,
            ResTroopInfo,
            SetTroopInfo,
            SetCurrentTroop,
            ReqCharInfo,
            ResCharInfo,
            ReqCharInfoArray,
            ResCharInfoArray,
            CharRemoved,
            ReqCharIDArray,
            ResCharIDArray,
            ReqCharFusion,
            ResCharFusion,
            ReqCharEnhanceByChar,
            ReqCharEnhanceByMaterial,
            ResCharEnhance,
            ReqCharBookInfo,
            ResCharBookInfo,
            ReqStartLevel,
            ResStartLevel,
            ReqEndLevel,
            ResEndLevel,
            ReqLevelInfo,
            ResLevelInfo,
            ReqLevelInfoArray,
            ResLevelInfoArray,
            ReqItemInfo,
            ResItemInfo,
            ReqPassLevelTicket,
            ResPassLevelTicket,
            ReqFriendRecommend,
            ResFriendRecommend,
            ReqFriendInvite,
            ResFriendInvite,
            ReqFriendList,
            ResFriendList,
            ReqFriendAccept,
            ResFriendAccept,
            ReqFriendDelete,
            ResFriendDelete,
            ReqPresentFriendPoint,
            ResPresentFriendPoint,
            ReqPrepareLevelBuff,
            ResPrepareLevelBuff,
            ReqBuyItemMall,
            ResBuyItemMall,
            ReqCurrentTime,
            ResCurrentTime,
            ReqPvPInfo,
            ResPvPInfo,
            ReqPvPOpponent,
            ResPvPOpponent,
            ReqPvPRanking,
            ResPvPRanking,
            ReqPvPStart,
            ResPvPStart,
            ReqPvPEnd,
            ResPvPEnd,
            ReqPvPSelfRank,
            ResPvPSelfRank,
            /// <summary>
            /// ReqPvPRestCDTime (61), ReqPvPAddPlayTime and ReqSetCharAIType have no Res member
            /// after them. Because of that, the Req/Res pairs that follow no longer start on even
            /// numbers; ReqPvPRecord, for example, is 64.
            /// </summary>
            ReqPvPRestCDTime,
            ReqPvPAddPlayTime,
            ReqSetCharAIType,
            ReqPvPRecord,
            ResPvPRecord,
            ReqSetPvPTroop,
            ResSetPvPTroop,
            ReqGetPvPTroop,
            ResGetPvPTroop, //69
            ReqPvPSeasonInfo,   
            ResPvPSeasonInfo,
            ReqMailBoxInfo,         
            ResMailBoxInfo,
            ReqRecieveMailItem,     
            ResRecieveMailItem,
            ReqRecieveAllMailItem, 
            ResRecieveAllMailItem, 
            ReqRecieveMailCount,
            ResRecieveMailCount, //79
            ReqGetEventFlag,
            ResGetEventFlag,
            ReqSaveEventFlag,
            ResSaveEventFlag,
            ReqInfChlInfo,
            ResInfChlInfo,
            ReqStartInfChl,
            ResStartInfChl,
            ReqEndInfChl,
            ResEndInfChl, //89
            ReqSetInfChlPlayTimes,
            ReqResetInfChl,
            ReqEndWaveInfChl,
            ResEndWaveInfChl,
            ReqUpgradeChar,
            ResUpgradeChar,
            ReqEvolveChar,
            ResEvolveChar,
            /// <summary>
            /// ReqSell (98) is answered by ResConsumeItem (99), which has a different name and a
            /// wider payload. The sell handler and sender further down use these two IDs.
            /// </summary>
            ReqSell,
            ResConsumeItem, //99
            ReqEquipInfo,
            ResEquipInfo,
            ReqEquipMount,
            ResEquipMount,
            ReqRevival,
            ResRevival,
            ReqStartWorldBoss,
            ResStartWorldBoss,
            ReqEndWorldBoss,
            ResEndWorldBoss, //109
            ReqWorldBossInfo,
            ResWorldBossInfo,
            ReqWBPlayerInfo,
            ResWBPlayerInfo,
            ReqCurWBPlayerInfo,
            ResCurWBPlayerInfo,
            ReqWBTopRank,
            ResWBTopRank,
            ReqWBSelfRank,
            ResWBSelfRank, //119
            ReqSetWBRating,
            ResSetWBRating,
            ReqSetWBPlayTimes,
            ReqMallDayLimited,
            ResMallDayLimited, //124
            /// <summary>
            /// ReqLog is 125 and has no Res member, so ReqAchievement follows it directly at 126.
            /// </summary>
            ReqLog,
            ReqAchievement,
            ResAchievement,
            ReqActiveMission,
            ResActiveMission, //129
            ReqSpecAchievement,
            ResSpecAchievement,
            ReqUpdateAchievement,
            ResUpdateAchievement,
            ReqUpdateMission,
            ResUpdateMission,
            ReqCheckActiveMission,
            ResCheckActiveMission,
            ReqCheckMissionComplete,
            ResCheckMissionComplete, //139
            ReqGetMissionReward,
            ResGetMissionReward,
            ReqGetMemberInfoData,
            ResGetMemberInfoData,  //143
            ReqTotalProductID,
            ResTotalProductID,
            /// <summary>
            /// ResCreateBillingOrder (146) has no Req member before it in this enum, so
            /// ReqUpdateBillingState comes right after it at 147.
            /// </summary>
            ResCreateBillingOrder,
            ReqUpdateBillingState,
            ResUpdateBillingState,
            ReqGetItemCount,
            ResGetItemCount,
            ReqGetPVERewardAgain,
            ResGetPVERewardAgain, //152
            ReqCharCompose,
            ResCharCompose,
            ReqSyncProperty,
            ResSyncProperty,
            ReqConfirmMsg,  //157
            ResConfirmMsg,
            /// <summary>
            /// The IDs from ReqGetBoundAccount (159) through ResGetWatchCMReward (168) are the ones
            /// used by the two regions at the end of the class.
            /// </summary>
            ReqGetBoundAccount,
            ResGetBoundAccount,
            ReqBindAccount,
            ResBindAccount, //162
            ReqGetBoundMember,
            ResGetBoundMember,
            ReqGetWatchCMCooldown,
            ResGetWatchCMCooldown,
            ReqGetWatchCMReward,
            /// <summary>
            /// ResGetWatchCMReward is 168, the highest sequential ID. An RPC appended after it gets
            /// 169 and leaves every existing value unchanged.
            /// </summary>
            ResGetWatchCMReward,
        }

        /// <summary>
        /// Each field is tagged with its Prop member cast to byte, because the attribute's ID is a
        /// byte. Each field's type has to match the type of the property that wraps it below, so
        /// changing one means changing both.
        /// </summary>
        [EntityPropAttribute(ID = (byte)Prop.MemberID)]
        protected UInt64 SyncMemberID;
        [EntityPropAttribute(ID = (byte)Prop.Nickname)]
        protected string SyncNickname;
        [EntityPropAttribute(ID = (byte)Prop.GamePoint)]
        protected UInt64 SyncGamePoint;
        [EntityPropAttribute(ID = (byte)Prop.MallPoint)]
        protected UInt64 SyncMallPoint;
        [EntityPropAttribute(ID = (byte)Prop.FriendPoint)]
        protected UInt64 SyncFriendPoint;
        [EntityPropAttribute(ID = (byte)Prop.Energy)]
        protected UInt32 SyncEnergy;
        /// <summary>
        /// EnergyRecoveryTime stores a point in time as a DateTime, while PvPCDTime below stores a
        /// duration as a TimeSpan. The two timers are therefore held in different forms.
        /// </summary>
        [EntityPropAttribute(ID = (byte)Prop.EnergyRecoveryTime)]
        protected DateTime SyncEnergyRecoveryTime;
        /// <summary>
        /// CurrentTroopIndex is a byte, the same type as the troop index taken by ReqTroopInfo,
        /// SetTroopInfo, SetCurrentTroop and ReqSetPvPTroop.
        /// </summary>
        [EntityPropAttribute(ID = (byte)Prop.CurrentTroopIndex)]
        protected byte SyncCurrentTroopIndex;
        [EntityPropAttribute(ID = (byte)Prop.MaxTroopAmount)]
        protected Int32 SyncMaxTroopAmount;
        [EntityPropAttribute(ID = (byte)Prop.RankExp)]
        protected UInt64 SyncRankExp;
        /// <summary>
        /// VIPLv and MaxTroopAmount are signed Int32, while most other counts and limits here are
        /// UInt32 or UInt64.
        /// </summary>
        [EntityPropAttribute(ID = (byte)Prop.VIPLv)]
        protected Int32 SyncVIPLv;
        [EntityPropAttribute(ID = (byte)Prop.MaxFriendAmount)]
        protected UInt32 SyncMaxFriendAmount;
        [EntityPropAttribute(ID = (byte)Prop.PvPRemainCount)]
        protected UInt32 SyncPvPRemainCount;
        [EntityPropAttribute(ID = (byte)Prop.PvPCDTime)]
        protected TimeSpan SyncPvPCDTime;
        [EntityPropAttribute(ID = (byte)Prop.MaxEquipAmount)]
        protected UInt32 SyncMaxEquipAmount;
        [EntityPropAttribute(ID = (byte)Prop.MaxCharAmount)]
        protected UInt32 SyncMaxCharAmount;
        [EntityPropAttribute(ID = (byte)Prop.MaxMaterialAmount)]
        protected UInt32 SyncMaxMaterialAmount;
        [EntityPropAttribute(ID = (byte)Prop.MaxInfChlPlayCount)]
        protected UInt32 SyncMaxInfChlPlayCount;
        [EntityPropAttribute(ID = (byte)Prop.InfChlRemainCount)]
        protected UInt32 SyncInfChlRemainCount;
        [EntityPropAttribute(ID = (byte)Prop.MaxWBPlayCount)]
        protected UInt32 SyncMaxWBPlayCount;
        [EntityPropAttribute(ID = (byte)Prop.WBRemainCount)]
        protected UInt32 SyncWBRemainCount;

        /// <summary>
        /// Each property only reads or writes its Sync field, with no range or null checks. The
        /// properties are virtual so a subclass can add behaviour on get or set, but code that uses
        /// the protected field directly bypasses any such override.
        /// </summary>
        public virtual UInt64 MemberID        { get { return SyncMemberID;        } set { SyncMemberID        = value; } }
        /// <summary>
        /// Nickname stays null until something assigns it. SendRPCServerException concatenates it
        /// into a log line, where a null string becomes empty text.
        /// </summary>
        public virtual string Nickname        { get { return SyncNickname;        } set { SyncNickname        = value; } }
        public virtual UInt64 GamePoint       { get { return SyncGamePoint;       } set { SyncGamePoint       = value; } }
        public virtual UInt64 MallPoint       { get { return SyncMallPoint;       } set { SyncMallPoint       = value; } }
        public virtual UInt64 FriendPoint     { get { return SyncFriendPoint;     } set { SyncFriendPoint     = value; } }
        public virtual UInt32 Energy          { get { return SyncEnergy;          } set { SyncEnergy          = value; } }
        public virtual DateTime EnergyRecoveryTime { get { return SyncEnergyRecoveryTime; } set { SyncEnergyRecoveryTime = value; } }
        public virtual byte CurrentTroopIndex { get { return SyncCurrentTroopIndex; } set { SyncCurrentTroopIndex = value; } }
        public virtual Int32 MaxTroopAmount   { get { return SyncMaxTroopAmount;   } set { SyncMaxTroopAmount   = value; } }
        public virtual UInt64 RankExp         { get { return SyncRankExp;         } set { SyncRankExp         = value; } }
        public virtual Int32 VIPLv            { get { return SyncVIPLv;           } set { SyncVIPLv           = value; } }
        public virtual UInt32 MaxFriendAmount { get { return SyncMaxFriendAmount; } set { SyncMaxFriendAmount = value; } }
        public virtual UInt32 PvPRemainCount  { get { return SyncPvPRemainCount;  } set { SyncPvPRemainCount  = value; } }
        public virtual TimeSpan PvPCDTime     { get { return SyncPvPCDTime;       } set { SyncPvPCDTime       = value; } }
        public virtual UInt32 MaxEquipAmount  { get { return SyncMaxEquipAmount;  } set { SyncMaxEquipAmount  = value; } }
        public virtual UInt32 MaxCharAmount   { get { return SyncMaxCharAmount;   } set { SyncMaxCharAmount   = value; } }
        public virtual UInt32 MaxMaterialAmount { get { return SyncMaxMaterialAmount; } set { SyncMaxMaterialAmount = value; } }
        public virtual UInt32 MaxInfChlPlayCount { get { return SyncMaxInfChlPlayCount; } set { SyncMaxInfChlPlayCount = value; } }
        public virtual UInt32 InfChlRemainCount  { get { return SyncInfChlRemainCount;  } set { SyncInfChlRemainCount  = value; } }
        public virtual UInt32 MaxWBPlayCount  { get { return SyncMaxWBPlayCount;  } set { SyncMaxWBPlayCount  = value; } }
        public virtual UInt32 WBRemainCount   { get { return SyncWBRemainCount;   } set { SyncWBRemainCount   = value; } }

		/// <summary>
		/// Forwards the entity ID, the entity type byte and the byte-keyed property dictionary to
		/// the base constructor. The keys are bytes, the same width as the Prop IDs. This
		/// constructor does no work of its own, so anything that fills the fields here happens in
		/// the base.
		/// </summary>
		public LobbyAgentBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
			: base(entityID, entityType, serializedProps)
		{
		}

        #region RPC
        /// <summary>
        /// Codes carried as the first argument of the ServerException RPC. Values start at 0 and
        /// count up by position: InvalidSetTroopInfo is 1, InvalidPvPRanking is 19 and
        /// InvalidPveRewardAgain is 34. SendRPCServerException takes the code as a plain int and
        /// casts it to this enum only to build its log line.
        /// </summary>
        public enum ExceptionCode : int
        {
            InvalidTroopInfoRequest = 0,
            InvalidSetTroopInfo,
            InvalidSetCurrentTroop,
            InvalidCharInfoRequest,
            InvalidCharFusion,
            InvalidCharEnhanceByChar,
            InvalidCharEnhanceByMaterial,
            InvalidStartLevel,
            InvalidEndLevel,
            InvalidPassLevelTicket,
            InvalidFriendInvite,
            InvalidFriendAccept,
            InvalidFriendDelete,
            InvalidFriendList,
            InvalidPrepareLevelBuff,
            InvalidBuyItemMall,
            InvalidStartPvP,
            InvalidAddPvPPlayTimes,
            InvalidEndPvP,
            InvalidPvPRanking, //19
            InvalidSetCharAIType,
            InvalidRecieveMailItem,
            InvalidRecieveAllMailItem,
            InvalidStartInfChl,
            InvalidEndInfChl,
            InvalidUpgrade,
            InvalidEvolve,
            InvalidSell,
            InvalidEquipMount,
            InvalidSpendMallPoint,
            InvalidWorldBoss, // 30
            InvalidCommonData,  //31
            InvalidMission,
            InvalidCompose, //33
            InvalidPveRewardAgain,
        }

        /// <summary>
        /// ServerException is RPC ID 0. The handler receives the exception code and the system
        /// error as ints, followed by the extra arguments. Like every other handler in this class
        /// its body is empty, so receiving the RPC does nothing until a subclass overrides it.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ServerException)]
		protected virtual void OnRPCServerException(int exceptionCode, int systemErrorCode, params object[] args)
		{
		}
		/// <summary>
		/// Looks up the message text for the system error, formats it with args only to write a
		/// warning log, and then sends the ServerException RPC. The receiver gets the code, the
		/// error as an int and the raw args, never the formatted text.
		/// </summary>
		public void SendRPCServerException(int exceptionCode, SystemError systemErrorCode, params object[] args)
		{
            string errMsg = string.Empty;
            // The lookup, the formatting, the log call and the send all run under one catch. Any
            // exception thrown before SendRPC completes therefore means no RPC goes out, and only
            // a Debug line is written.
            try
            {
                // When the error has no message entry, the else branch logs an error and sends
                // nothing, so a system error without a registered text never reaches the peer.
                if (SystemErrorMessage.TryGetServerErrorMsg(systemErrorCode, out errMsg))
                {
                    // string.Format throws when the text refers to a placeholder that args does
                    // not supply. For example, a text containing {0} and {1} with only one arg
                    // raises FormatException, and a null args array also makes it throw. Either
                    // case jumps to the catch before the send.
                    errMsg = string.Format(errMsg, args);
                    // Casting to ExceptionCode makes the log show the member name. A code with no
                    // member, such as 40, prints as its number instead.
                    CommonLogger.Warn("[LobbyAgentBase.SendRPCServerException] " + Nickname + " " + (ExceptionCode)exceptionCode + " : " + systemErrorCode.ToString() + " : " + errMsg);

                    // The system error is cast to int so it matches the int parameter of
                    // OnRPCServerException.
                    SendRPC((int)RPC.ServerException, exceptionCode, (int)systemErrorCode, args);
                }
                else
                {
                    CommonLogger.Error("[SendRPCServerException] cannot found system error code: " + systemErrorCode.ToString());
                }
            }
            catch (System.Exception e)
            {
                // For a null args array the line reports a length of 0; that is one of the cases
                // in which string.Format throws. The line's text names only the format step, but
                // exceptions from the logger or from SendRPC land in this same catch.
                CommonLogger.Debug("[SendRPCServerException] string.Fromat failed. " + e.Message + " " + e.StackTrace + " args.len = " + (args == null ? "0" : args.Length.ToString()));
            }
		}

        /// <summary>
        /// ReqTroopInfo (1) asks for a single troop slot by its byte index. ResTroopInfo answers
        /// with the same index plus the slot's character IDs.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqTroopInfo)]
        protected virtual void OnRPCReqTroopInfo(byte index)
        {
        }
        public void SendRPCReqTroopInfo(byte index)
        {
            SendRPC((int)RPC.ReqTroopInfo, index);
        }

        /// <summary>
        /// The reply carries exactly three UInt64 character IDs, in slot order char0, char1, char2,
        /// so a troop in this protocol always has three positions.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResTroopInfo)]
        protected virtual void OnRPCResTroopInfo(byte index, UInt64 char0, UInt64 char1, UInt64 char2)
        {
        }
        public void SendRPCResTroopInfo(byte index, UInt64 char0, UInt64 char1, UInt64 char2)
        {
            SendRPC((int)RPC.ResTroopInfo, index, char0, char1, char2);
        }

        /// <summary>
        /// SetTroopInfo (3) carries the same payload as ResTroopInfo under a different ID. Which
        /// handler runs depends only on the ID, not on the shape of the arguments.
        /// </summary>
        [EntityRPC(ID = (int)RPC.SetTroopInfo)]
        protected virtual void OnRPCSetTroopInfo(byte index, UInt64 char0, UInt64 char1, UInt64 char2)
        {
        }
        public void SendRPCSetTroopInfo(byte index, UInt64 char0, UInt64 char1, UInt64 char2)
        {
            SendRPC((int)RPC.SetTroopInfo, index, char0, char1, char2);
        }
		
        /// <summary>
        /// SetCurrentTroop (4) carries only the slot index and has no reply ID in the enum.
        /// </summary>
        [EntityRPC(ID = (int)RPC.SetCurrentTroop)]
        protected virtual void OnRPCSetCurrentTroop(byte index)
        {
        }
        public void SendRPCSetCurrentTroop(byte index)
        {
            SendRPC((int)RPC.SetCurrentTroop, index);
        }

		/// <summary>
		/// ReqCharInfo (5) asks for one character by its UInt64 ID. ResCharInfo returns it as a
		/// single CharInfoData.
		/// </summary>
		[EntityRPC(ID = (int)RPC.ReqCharInfo)]
		protected virtual void OnRPCReqCharInfo(UInt64 charID)
		{
		}
		public void SendRPCReqCharInfo(UInt64 charID)
		{
			SendRPC((int)RPC.ReqCharInfo, charID);
		}

        [EntityRPC(ID = (int)RPC.ResCharInfo)]
        protected virtual void OnRPCResCharInfo(CharInfoData data){}
        public void SendRPCResCharInfo(CharInfoData data)
        {
            SendRPC((int)RPC.ResCharInfo, data);
        }

        /// <summary>
        /// A UInt64 array cannot convert to object[], because array covariance applies only to
        /// reference-type elements. It therefore travels as one argument without a cast.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCharInfoArray)]
        protected virtual void OnRPCReqCharInfoArray(UInt64[] charIDArray) {}
        public void SendRPCReqCharInfoArray(UInt64[] charIDArray)
        {
            SendRPC((int)RPC.ReqCharInfoArray, charIDArray);
        }

        [EntityRPC(ID = (int)RPC.ResCharInfoArray)]
        protected virtual void OnRPCResCharInfoArray(CharInfoData[] dataArray) {}
        /// <summary>
        /// Casting to object makes the array a single argument. Passed alone, an array with
        /// reference-type elements could otherwise be taken as the params array itself and be
        /// spread into separate arguments.
        /// </summary>
        public void SendRPCResCharInfoArray(CharInfoData[] dataArray)
        {
            SendRPC((int)RPC.ResCharInfoArray, (object)dataArray);
        }

        /// <summary>
        /// CharRemoved (9) is a one-way notice carrying only the removed character's ID. It is
        /// neither a request nor a reply.
        /// </summary>
        [EntityRPC(ID = (int)RPC.CharRemoved)]
        protected virtual void OnRPCCharRemoved(UInt64 charID) { }
        public void SendRPCCharRemoved(UInt64 charID)
        {
            SendRPC((int)RPC.CharRemoved, charID);
        }

        /// <summary>
        /// ReqCharIDArray (10) has no payload, so SendRPC receives only the ID. ResCharIDArray
        /// answers with the plain list of UInt64 character IDs.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCharIDArray)]
        protected virtual void OnRPCReqCharIDArray() { }
        public void SendRPCReqCharIDArray()
        {
            SendRPC((int)RPC.ReqCharIDArray);
        }

        [EntityRPC(ID = (int)RPC.ResCharIDArray)]
        protected virtual void OnRPCResCharIDArray(UInt64[] charIDArray) {}
        public void SendRPCResCharIDArray(UInt64[] charIDArray)
        {
            SendRPC((int)RPC.ResCharIDArray, charIDArray);
        }

        /// <summary>
        /// Fusion takes two input character IDs. The reply carries the single ID of the resulting
        /// character.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCharFusion)]
        protected virtual void OnRPCReqCharFusion(UInt64 char1, UInt64 char2) {}
        public void SendRPCReqCharFusion(UInt64 char1, UInt64 char2)
        {
            SendRPC((int)RPC.ReqCharFusion, char1, char2);
        }

        [EntityRPC(ID = (int)RPC.ResCharFusion)]
        protected virtual void OnRPCResCharFusion(UInt64 newChar) {}
        public void SendRPCResCharFusion(UInt64 newChar)
        {
            SendRPC((int)RPC.ResCharFusion, newChar);
        }
        
        /// <summary>
        /// Both enhancement requests put the character being enhanced first and the consumed item
        /// second. Both are answered by ResCharEnhance, whose only payload is a success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCharEnhanceByChar)]
        protected virtual void OnRPCReqCharEnhanceByChar(UInt64 enhanceChar, UInt64 consumeChar) {}
        public void SendRPCReqCharEnhanceByChar(UInt64 enhanceChar, UInt64 consumeChar)
        {
            SendRPC((int)RPC.ReqCharEnhanceByChar, enhanceChar, consumeChar);
        }

        [EntityRPC(ID = (int)RPC.ReqCharEnhanceByMaterial)]
        protected virtual void OnRPCReqCharEnhanceByMaterial(UInt64 enhanceChar, UInt64 consumeMaterial) {}
        public void SendRPCReqCharEnhanceByMaterial(UInt64 enhanceChar, UInt64 consumeMaterial)
        {
            SendRPC((int)RPC.ReqCharEnhanceByMaterial, enhanceChar, consumeMaterial);
        }

        [EntityRPC(ID = (int)RPC.ResCharEnhance)]
        protected virtual void OnRPCResCharEnhance(bool succeed) {}
        public void SendRPCResCharEnhance(bool succeed)
        {
            SendRPC((int)RPC.ResCharEnhance, succeed);
        }

        /// <summary>
        /// ReqCharBookInfo has no payload. The reply sends the whole CharBookInfoTable as one
        /// argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCharBookInfo)]
        protected virtual void OnRPCReqCharBookInfo() {}
        public void SendRPCReqCharBookInfo()
        {
            SendRPC((int)RPC.ReqCharBookInfo);
        }

        [EntityRPC(ID = (int)RPC.ResCharBookInfo)]
        protected virtual void OnRPCResCharBookInfo(CharBookInfoTable charBook) {}
        public void SendRPCResCharBookInfo(CharBookInfoTable charBook)
        {
            SendRPC((int)RPC.ResCharBookInfo, charBook);
        }

		/// <summary>
		/// ReqStartLevel (19) sends the level ID, a game point value and an assisting friend's ID,
		/// in that order. Only the sender gives assistFriendID a default, so a caller that omits it
		/// sends 0.
		/// </summary>
		[EntityRPC(ID = (int)RPC.ReqStartLevel)]
		protected virtual void OnRPCReqStartLevel(Int32 levelID, UInt64 gamePoint, UInt64 assistFriendID) {}
		public void SendRPCReqStartLevel(Int32 levelID, UInt64 gamePoint, UInt64 assistFriendID = 0)
		{
			SendRPC((int)RPC.ReqStartLevel, levelID, gamePoint, assistFriendID);
		}

        /// <summary>
        /// The start reply carries an ok flag followed by two bonus flags, gold first and exp
        /// second. Swapping them on either side would swap their meaning.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResStartLevel)]
        protected virtual void OnRPCResStartLevel(bool ok, bool beGoldBonus, bool beExpBonus) {}
        public void SendRPCResStartLevel(bool ok, bool beGoldBonus, bool beExpBonus)
        {
            SendRPC((int)RPC.ResStartLevel, ok, beGoldBonus, beExpBonus);
        }
        

		/// <summary>
		/// ReqEndLevel reports whether the level was cleared, together with character experience
		/// and points as UInt64.
		/// </summary>
		[EntityRPC(ID = (int)RPC.ReqEndLevel)]
		protected virtual void OnRPCReqEndLevel(bool levelCleared, UInt64 charExp, UInt64 point) {}
		public void SendRPCReqEndLevel(bool levelCleared, UInt64 charExp, UInt64 point)
		{
			SendRPC((int)RPC.ReqEndLevel, levelCleared, charExp, point);
		}

		/// <summary>
		/// The end reply returns one loot entry, an array of remaining loot and the elapsed game
		/// time as a TimeSpan, in that order.
		/// </summary>
		[EntityRPC(ID = (int)RPC.ResEndLevel)]
		protected virtual void OnRPCResEndLevel(bool ok, LootInfoData lootInfo, LootInfoData[] remainItems, TimeSpan gameTime) {}
		public void SendRPCResEndLevel(bool ok, LootInfoData lootInfo, LootInfoData[] remainItems, TimeSpan gameTime)
		{
			SendRPC((int)RPC.ResEndLevel, ok, lootInfo, remainItems, gameTime);
		}        

        /// <summary>
        /// ReqPrepareLevelBuff has no payload. Its reply carries a single UInt32 item index.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPrepareLevelBuff)]
        protected virtual void OnRPCReqPrepareLevelBuff()
        {
        }
        public void SendRPCReqPrepareLevelBuff()
        {
            SendRPC((int)RPC.ReqPrepareLevelBuff);
        }

        [EntityRPC(ID = (int)RPC.ResPrepareLevelBuff)]
        protected virtual void OnRPCResPrepareLevelBuff(UInt32 itemIndex) {}
        public void SendRPCResPrepareLevelBuff(UInt32 itemIndex)
        {
            SendRPC((int)RPC.ResPrepareLevelBuff, itemIndex);
        }

        /// <summary>
        /// The method names say ResLevelInfo, but they are bound to ResLevelInfoArray (26); the
        /// single-level handler and sender below use ResLevelInfo (24). The level array and the
        /// list of enterable level IDs are sent as two separate arguments.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResLevelInfoArray)]
        protected virtual void OnRPCResLevelInfo(LevelInfoData[] data, Int32[] enterLevels) { }
        public void SendRPCResLevelInfo(LevelInfoData[] data, Int32[] enterLevels)
        {
            SendRPC((int)RPC.ResLevelInfoArray, (Object)data, enterLevels);
        }

        /// <summary>
        /// These methods send ReqLevelInfoArray (25) with no payload, while the ByID methods below
        /// send ReqLevelInfo (23) with a level ID.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqLevelInfoArray)]
        protected virtual void OnRPCReqLevelInfo() { }
        public void SendRPCReqLevelInfo()
        {
            SendRPC((int)RPC.ReqLevelInfoArray);
        }

        [EntityRPC(ID = (int)RPC.ResLevelInfo)]
        protected virtual void OnRPCResLevelInfoByID(LevelInfoData data) {}
        public void SendRPCResLevelInfoByID(LevelInfoData data)
        {
            SendRPC((int)RPC.ResLevelInfo, data);
        }

        /// <summary>
        /// The ByID request and reply carry one level ID and one LevelInfoData, with no arrays.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqLevelInfo)]
        protected virtual void OnRPCReqLevelInfoByID(Int32 levelID) { }
        public void SendRPCReqLevelInfoByID(Int32 levelID)
        {
            SendRPC((int)RPC.ReqLevelInfo, levelID);
        }

        /// <summary>
        /// Buying takes a mall item ID. The reply carries an ok flag and the granted loot as an
        /// array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqBuyItemMall)]
        protected virtual void OnRPCReqBuyItemMall(Int32 itemMallID)
        {
        }
        public void SendRPCReqBuyItemMall(Int32 itemMallID)
        {
            SendRPC((int)RPC.ReqBuyItemMall, itemMallID);
        }

        [EntityRPC(ID = (int)RPC.ResBuyItemMall)]
        protected virtual void OnRPCResBuyItemMall(bool ok, LootInfoData[] data) { }
        public void SendRPCResBuyItemMall(bool ok, LootInfoData[] data)
        {
            SendRPC((int)RPC.ResBuyItemMall, ok, data);
        }

        /// <summary>
        /// ReqItemInfo has no payload. Its reply is cast to object so the ItemInfoData array
        /// arrives as one argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqItemInfo)]
        protected virtual void OnRPCReqItemInfo() { }
        public void SendRPCReqItemInfo()
        {
            SendRPC((int)RPC.ReqItemInfo);
        }

        [EntityRPC(ID = (int)RPC.ResItemInfo)]
        protected virtual void OnRPCResItemInfo(ItemInfoData[] data) { }
        public void SendRPCResItemInfo(ItemInfoData[] data)
        {
            SendRPC((int)RPC.ResItemInfo, (Object)data);
        }

        /// <summary>
        /// Takes a level ID and a count. The reply is only the array of loot results, with no
        /// separate success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPassLevelTicket)]
        protected virtual void OnRPCReqPassLevelTicket(Int32 levelID, Int32 count) {}
        public void SendRPCReqPassLevelTicket(Int32 levelID, Int32 count)
        {
            SendRPC((int)RPC.ReqPassLevelTicket, levelID, count);
        }

        [EntityRPC(ID = (int)RPC.ResPassLevelTicket)]
        protected virtual void OnRPCResPassLevelTicket(LootInfoData[] result) {}
        public void SendRPCResPassLevelTicket(LootInfoData[] result)
        {
            SendRPC((int)RPC.ResPassLevelTicket, result);
        }

        /// <summary>
        /// Event flags travel as a bool array in both directions: ReqGetEventFlag asks for them,
        /// its reply returns the array, and ReqSaveEventFlag sends an array back.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetEventFlag)]
        protected virtual void OnRPCReqGetEventFlag() { }
        public void SendRPCReqGetEventFlag()
        {
            SendRPC((int)RPC.ReqGetEventFlag);
        }

        [EntityRPC(ID = (int)RPC.ResGetEventFlag)]
        protected virtual void OnRPCResGetEventFlag(bool[] flags) { }
        public void SendRPCResGetEventFlag(bool[] flags)
        {
            SendRPC((int)RPC.ResGetEventFlag, (Object)flags);
        }

        [EntityRPC(ID = (int)RPC.ReqSaveEventFlag)]
        protected virtual void OnRPCReqSaveEventFlag(bool[] flags) { }
        public void SendRPCReqSaveEventFlag(bool[] flags)
        {
            SendRPC((int)RPC.ReqSaveEventFlag, (Object)flags);
        }

        /// <summary>
        /// ReqCurrentTime has no payload. The reply uses CustomDateTime rather than the DateTime
        /// and TimeSpan types that the synced fields use.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCurrentTime)]
        protected virtual void OnRPCReqCurrentTime() { }
        public void SendRPCReqCurrentTime()
        {
            SendRPC((int)RPC.ReqCurrentTime);
        }

        [EntityRPC(ID = (int)RPC.ResCurrentTime)]
        protected virtual void OnRPCResCurrentTime(CustomDateTime curTime) { }
        public void SendRPCResCurrentTime(CustomDateTime curTime)
        {
            SendRPC((int)RPC.ResCurrentTime, curTime);
        }

        /// <summary>
        /// ReqFriendRecommend has no payload. Its reply is a RecommendPlayerInfoData array, cast to
        /// object so it stays one argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqFriendRecommend)]
        protected virtual void OnRPCReqFriendRecommend() { }
        public void SendRPCReqFriendRecommend()
        {
            SendRPC((int)RPC.ReqFriendRecommend);
        }

        [EntityRPC(ID = (int)RPC.ResFriendRecommend)]
        protected virtual void OnRPCResFriendRecommend(RecommendPlayerInfoData[] playerArray) { }
        public void SendRPCResFriendRecommend(RecommendPlayerInfoData[] playerArray)
        {
            SendRPC((int)RPC.ResFriendRecommend, (Object)playerArray);
        }

        /// <summary>
        /// Friend requests identify the other player by a UInt64 ID. The invite, accept and delete
        /// replies echo that ID next to a bool result, which lets a receiver match each reply to
        /// its request.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqFriendInvite)]
        protected virtual void OnRPCReqFriendInvite(UInt64 friendID) { }
        public void SendRPCReqFriendInvite(UInt64 friendID)
        {
            SendRPC((int)RPC.ReqFriendInvite, friendID);
        }

        [EntityRPC(ID = (int)RPC.ResFriendInvite)]
        protected virtual void OnRPCResFriendInvite(bool result, UInt64 friendID) { }
        public void SendRPCResFriendInvite(bool result, UInt64 friendID)
        {
            SendRPC((int)RPC.ResFriendInvite, result, friendID);
        }
        
        /// <summary>
        /// ReqFriendList has no payload. Its reply sends the FriendInfoData array as one argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqFriendList)]
        protected virtual void OnRPCReqFriendList() { }
        public void SendRPCReqFriendList()
        {
            SendRPC((int)RPC.ReqFriendList);
        }

        [EntityRPC(ID = (int)RPC.ResFriendList)]
        protected virtual void OnRPCResFriendList(FriendInfoData[] friendArray) { }
        public void SendRPCResFriendList(FriendInfoData[] friendArray)
        {
            SendRPC((int)RPC.ResFriendList, (Object)friendArray);
        }

        [EntityRPC(ID = (int)RPC.ReqFriendAccept)]
        protected virtual void OnRPCReqFriendAccept(UInt64 friendID) { }
        public void SendRPCReqFriendAccept(UInt64 friendID)
        {
            SendRPC((int)RPC.ReqFriendAccept, friendID);
        }

        [EntityRPC(ID = (int)RPC.ResFriendAccept)]
        protected virtual void OnRPCResFriendAccept(bool result, UInt64 friendID) { }
        public void SendRPCResFriendAccept(bool result, UInt64 friendID)
        {
            SendRPC((int)RPC.ResFriendAccept, result, friendID);
        }

        [EntityRPC(ID = (int)RPC.ReqFriendDelete)]
        protected virtual void OnRPCReqFriendDelete(UInt64 friendID) { }
        public void SendRPCReqFriendDelete(UInt64 friendID)
        {
            SendRPC((int)RPC.ReqFriendDelete, friendID);
        }

        [EntityRPC(ID = (int)RPC.ResFriendDelete)]
        protected virtual void OnRPCResFriendDelete(bool result, UInt64 friendID) { }
        public void SendRPCResFriendDelete(bool result, UInt64 friendID)
        {
            SendRPC((int)RPC.ResFriendDelete, result, friendID);
        }

        /// <summary>
        /// Presenting friend points names the friend by ID. The reply ResPresentFriendPoint carries
        /// no payload at all.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPresentFriendPoint)]
        protected virtual void OnRPCReqPresentFriendPoint(UInt64 friendID) { }
        public void SendRPCReqPresentFriendPoint(UInt64 friendID)
        {
            SendRPC((int)RPC.ReqPresentFriendPoint, friendID);
        }

        [EntityRPC(ID = (int)RPC.ResPresentFriendPoint)]
        protected virtual void OnRPCResPresentFriendPoint() { }
        public void SendRPCResPresentFriendPoint()
        {
            SendRPC((int)RPC.ResPresentFriendPoint);
        }

        /// <summary>
        /// ReqPvPInfo asks about a member by ID. The reply carries that member's PvPInfoData and a
        /// CharInfoData array as two arguments.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPInfo)]
        protected virtual void OnRPCReqPvPInfo(UInt64 memberID) { }
        public void SendRPCReqPvPInfo(UInt64 memberID)
        {
            SendRPC((int)RPC.ReqPvPInfo, memberID);
        }

        [EntityRPC(ID = (int)RPC.ResPvPInfo)]
        protected virtual void OnRPCResPvPInfo(PvPInfoData pvpInfo, CharInfoData[] charInfo) { }
        public void SendRPCResPvPInfo(PvPInfoData pvpInfo, CharInfoData[] charInfo)
        {
            SendRPC((int)RPC.ResPvPInfo, pvpInfo, charInfo);
        }

        /// <summary>
        /// ReqPvPOpponent has no payload. The reply always carries exactly three PvPInfoData
        /// values.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPOpponent)]
        protected virtual void OnRPCReqPvPOpponent() { }
        public void SendRPCReqPvPOpponent()
        {
            SendRPC((int)RPC.ReqPvPOpponent);
        }

        [EntityRPC(ID = (int)RPC.ResPvPOpponent)]
        protected virtual void OnRPCResPvPOpponent(PvPInfoData data0, PvPInfoData data1, PvPInfoData data2) { }
        public void SendRPCResPvPOpponent(PvPInfoData data0, PvPInfoData data1, PvPInfoData data2)
        {
            SendRPC((int)RPC.ResPvPOpponent, data0, data1, data2);
        }

        /// <summary>
        /// ReqPvPStart (55) sends a rank-challenge flag and the opponent's member ID. The reply
        /// carries a success flag and an error message string.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPStart)]
        protected virtual void OnRPCReqPvPStart(bool beRankChallenge, UInt64 opponentMemberID) { }
        public void SendRPCReqPvPStart(bool beRankChallenge, UInt64 opponentMemberID)
        {
            SendRPC((int)RPC.ReqPvPStart, beRankChallenge, opponentMemberID);
        }

        [EntityRPC(ID = (int)RPC.ResPvPStart)]
        protected virtual void OnRPCResPvPStart(bool success, string errMsg) { }
        public void SendRPCResPvPStart(bool success, string errMsg)
        {
            SendRPC((int)RPC.ResPvPStart, success, errMsg);
        }

        /// <summary>
        /// ReqPvPEnd carries only the win flag. The reply adds an error message and the updated
        /// PvPInfoData after the success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPEnd)]
        protected virtual void OnRPCReqPvPEnd(bool win) { }
        public void SendRPCReqPvPEnd(bool win)
        {
            SendRPC((int)RPC.ReqPvPEnd, win);
        }

        [EntityRPC(ID = (int)RPC.ResPvPEnd)]
        protected virtual void OnRPCResPvPEnd(bool success, string errMsg, PvPInfoData data) { }
        public void SendRPCResPvPEnd(bool success, string errMsg, PvPInfoData data)
        {
            SendRPC((int)RPC.ResPvPEnd, success, errMsg, data);
        }

        /// <summary>
        /// The ranking request and the self-rank request both take a byte sort type and are both
        /// answered with a PvPInfoData array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPRanking)]
        protected virtual void OnRPCReqPvPRanking(byte sortType) { }
        public void SendRPCReqPvPRanking(byte sortType)
        {
            SendRPC((int)RPC.ReqPvPRanking, sortType);
        }

        [EntityRPC(ID = (int)RPC.ResPvPRanking)]
        protected virtual void OnRPCResPvPRanking(PvPInfoData[] dataArr) { }
        public void SendRPCResPvPRanking(PvPInfoData[] dataArr)
        {
            SendRPC((int)RPC.ResPvPRanking, (Object)dataArr);
        }

        [EntityRPC(ID = (int)RPC.ReqPvPSelfRank)]
        protected virtual void OnRPCReqPvPSelfRank(byte sortType) { }
        public void SendRPCReqPvPSelfRank(byte sortType)
        {
            SendRPC((int)RPC.ReqPvPSelfRank, sortType);
        }

        [EntityRPC(ID = (int)RPC.ResPvPSelfRank)]
        protected virtual void OnRPCResPvPSelfRank(PvPInfoData[] dataArr) { }
        public void SendRPCResPvPSelfRank(PvPInfoData[] dataArr)
        {
            SendRPC((int)RPC.ResPvPSelfRank, dataArr);
        }

        /// <summary>
        /// ReqPvPRecord has no payload. Its reply is a PvPRecordData array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPRecord)]
        protected virtual void OnRPCReqPvPRecord() { }
        public void SendRPCReqPvPRecord()
        {
            SendRPC((int)RPC.ReqPvPRecord);
        }

        [EntityRPC(ID = (int)RPC.ResPvPRecord)]
        protected virtual void OnRPCResPvPRecord(PvPRecordData[] data) { }
        public void SendRPCResPvPRecord(PvPRecordData[] data)
        {
            SendRPC((int)RPC.ResPvPRecord, data);
        }

        /// <summary>
        /// ReqPvPRestCDTime and ReqPvPAddPlayTime each carry only a ticket flag and have no reply
        /// ID in the enum. The second sender is named SendReqPvPAddPlayTime, without the RPC infix
        /// that the other senders use.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPRestCDTime)]
        protected virtual void OnRPCReqPvPRestCDTime(bool beUseTicket) { }
        public void SendRPCReqPvPRestCDTime(bool beUseTicket)
        {
            SendRPC((int)RPC.ReqPvPRestCDTime, beUseTicket);
        }

        [EntityRPC(ID = (int)RPC.ReqPvPAddPlayTime)]
        protected virtual void OnRPCReqPvPAddPlayTime(bool beUseTicket) { }
        public void SendReqPvPAddPlayTime(bool beUseTicket)
        {
            SendRPC((int)RPC.ReqPvPAddPlayTime, beUseTicket);
        }

        /// <summary>
        /// ReqSetPvPTroop takes a byte troop index and is answered with an ok flag. ReqGetPvPTroop
        /// has no payload, and its reply returns an ok flag plus the index.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSetPvPTroop)]
        protected virtual void OnRPCReqSetPvPTroop(byte index) { }
        public void SendRPCReqSetPvPTroop(byte index)
        {
            SendRPC((int)RPC.ReqSetPvPTroop, index);
        }

        [EntityRPC(ID = (int)RPC.ResSetPvPTroop)]
        protected virtual void OnRPCResSetPvPTroop(bool ok) { }
        public void SendRPCResSetPvPTroop(bool ok)
        {
            SendRPC((int)RPC.ResSetPvPTroop, ok);
        }

        [EntityRPC(ID = (int)RPC.ReqGetPvPTroop)]
        protected virtual void OnRPCReqGetPvPTroop() { }
        public void SendRPCReqGetPvPTroop()
        {
            SendRPC((int)RPC.ReqGetPvPTroop);
        }

        [EntityRPC(ID = (int)RPC.ResGetPvPTroop)]
        protected virtual void OnRPCResGetPvPTroop(bool ok, byte index) { }
        public void SendRPCResGetPvPTroop(bool ok, byte index)
        {
            SendRPC((int)RPC.ResGetPvPTroop, ok, index);
        }

        /// <summary>
        /// ReqPvPSeasonInfo has no payload. The reply carries the previous season winner, the best
        /// win streak as a UInt32 and that streak holder's name.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqPvPSeasonInfo)]
        protected virtual void OnRPCReqPvPSeasonInfo() { }
        public void SendRPCReqPvPSeasonInfo()
        {
            SendRPC((int)RPC.ReqPvPSeasonInfo);
        }

        [EntityRPC(ID = (int)RPC.ResPvPSeasonInfo)]
        protected virtual void OnRPCResPvPSeasonInfo(SeasonWinnerData prevSeasonWinner, UInt32 bestStreakWinTimes, string bestStreakWinnerName) { }
        public void SendRPCResPvPSeasonInfo(SeasonWinnerData prevSeasonWinner, UInt32 bestStreakWinTimes, string bestStreakWinnerName)
        {
            SendRPC((int)RPC.ResPvPSeasonInfo, prevSeasonWinner, bestStreakWinTimes, bestStreakWinnerName);
        }

        /// <summary>
        /// The handler and sender for ReqSetCharAIType (63) are named without Req, and the sender
        /// is also named without RPC. The character IDs go as a UInt64 array and the AI types as a
        /// separate byte array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSetCharAIType)]
        protected virtual void OnRPCSetCharAIType(UInt64[] charIDs, byte[] AITypes) { }
        public void SendSetCharAIType(UInt64[] charIDs, byte[] AITypes)
        {
            SendRPC((int)RPC.ReqSetCharAIType, charIDs, AITypes);
        }

        /// <summary>
        /// ReqMailBoxInfo (72) has no payload. The reply returns the mailbox as a MailItemData
        /// array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqMailBoxInfo)]
        protected virtual void OnRPCReqMailBoxInfo() { }
        public void SendRPCReqMailBoxInfo()
        {
            SendRPC((int)RPC.ReqMailBoxInfo);
        }

        [EntityRPC(ID = (int)RPC.ResMailBoxInfo)]
        protected virtual void OnRPCResMailBoxInfo(MailItemData[] data) { }
        public void SendRPCResMailBoxInfo(MailItemData[] data)
        {
            SendRPC((int)RPC.ResMailBoxInfo, data);
        }

        /// <summary>
        /// Receiving a single mail item is keyed by its UInt64 row ID. The reply returns a success
        /// flag plus two MailItemData values named from and to.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqRecieveMailItem)]
        protected virtual void OnRPCReqRecieveMailItem(UInt64 rowID) { }
        public void SendRPCReqRecieveMailItem(UInt64 rowID)
        {
            SendRPC((int)RPC.ReqRecieveMailItem, rowID);
        }

        [EntityRPC(ID = (int)RPC.ResRecieveMailItem)]
        protected virtual void OnRPCResRecieveMailItem(bool success, MailItemData from, MailItemData to) { }
        public void SendRPCResRecieveMailItem(bool success, MailItemData from, MailItemData to)
        {
            SendRPC((int)RPC.ResRecieveMailItem, success, from, to);
        }

        /// <summary>
        /// ReqRecieveAllMailItem has no payload. Its reply is a MailItemData array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqRecieveAllMailItem)]
        protected virtual void OnRPCReqRecieveAllMailItem() { }
        public void SendRPCReqRecieveAllMailItem()
        {
            SendRPC((int)RPC.ReqRecieveAllMailItem);
        }

        [EntityRPC(ID = (int)RPC.ResRecieveAllMailItem)]
        protected virtual void OnRPCResRecieveAllMailItem(MailItemData[] data) { }
        public void SendRPCResRecieveAllMailItem(MailItemData[] data)
        {
            SendRPC((int)RPC.ResRecieveAllMailItem, data);
        }

        /// <summary>
        /// ReqRecieveMailCount has no payload. The reply carries the count as an int.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqRecieveMailCount)]
        protected virtual void OnRPCReqRecieveMailCount() { }
        public void SendRPCReqRecieveMailCount()
        {
            SendRPC((int)RPC.ReqRecieveMailCount);
        }

        [EntityRPC(ID = (int)RPC.ResRecieveMailCount)]
        protected virtual void OnRPCResRecieveMailCount(int mailCount) { }
        public void SendRPCResRecieveMailCount(int mailCount)
        {
            SendRPC((int)RPC.ResRecieveMailCount, mailCount);
        }

        /// <summary>
        /// Starting an InfChl run sends the level ID and a game point value. The reply is only a
        /// success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqStartInfChl)]
        protected virtual void OnRPCReqStartInfChl(int levelID, UInt64 gamePoint) { }
        public void SendRPCReqStartInfChl(int levelID, UInt64 gamePoint) 
        {
            SendRPC((int)RPC.ReqStartInfChl, levelID, gamePoint);
        }

        [EntityRPC(ID = (int)RPC.ResStartInfChl)]
        protected virtual void OnRPCResStartInfChl(bool success) { }
        public void SendRPCResStartInfChl(bool success)
        {
            SendRPC((int)RPC.ResStartInfChl, success);
        }
        /// <summary>
        /// Ending a run sends the wave number as an int. The reply returns success and the elapsed
        /// game time as a TimeSpan.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqEndInfChl)]
        protected virtual void OnRPCReqEndInfChl(int wave) {}
        public void SendRPCReqEndInfChl(int wave)
        {
            SendRPC((int)RPC.ReqEndInfChl, wave);
        }
        [EntityRPC(ID = (int)RPC.ResEndInfChl)]
        protected virtual void OnRPCResEndInfChl(bool success, TimeSpan gameTime) { }
        public void SendRPCResEndInfChl(bool success, TimeSpan gameTime)
        {
            SendRPC((int)RPC.ResEndInfChl, success, gameTime);
        }
        /// <summary>
        /// ReqEndWaveInfChl carries only the wave number, but its reply returns the level ID and
        /// the wave.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqEndWaveInfChl)]
        protected virtual void OnRPCReqEndWaveInfChl(int wave) { }
        public void SendRPCReqEndWaveInfChl(int wave)
        {
            SendRPC((int)RPC.ReqEndWaveInfChl, wave);
        }
        [EntityRPC(ID = (int)RPC.ResEndWaveInfChl)]
        protected virtual void OnRPCResEndWaveInfChl(int levelID, int wave) { }
        public void SendRPCResEndWaveInfChl(int levelID, int wave)
        {
            SendRPC((int)RPC.ResEndWaveInfChl, levelID, wave);
        }
        /// <summary>
        /// ReqInfChlInfo has no payload. The reply sends the level data array and the playable
        /// level IDs as two separate arguments.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqInfChlInfo)]
        protected virtual void OnRPCReqInfChlInfo() { }
        public void SendRPCReqInfChlInfo()
        {
            SendRPC((int)RPC.ReqInfChlInfo);
        }

        [EntityRPC(ID = (int)RPC.ResInfChlInfo)]
        protected virtual void OnRPCResInfChlInfo(InfChlLevelInfoData[] data, Int32[] canPlayLevels) { }
        public void SendRPCResInfChlInfo(InfChlLevelInfoData[] data, Int32[] canPlayLevels)
        {
            SendRPC((int)RPC.ResInfChlInfo, (Object)data, canPlayLevels);
        }

        /// <summary>
        /// ReqSetInfChlPlayTimes and ReqResetInfChl take a single int each and have no reply ID in
        /// the enum.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSetInfChlPlayTimes)]
        protected virtual void OnRPCReqSetInfChlPlayTimes(int times) { }
        public void SendRPCReqSetInfChlPlayTimes(int times)
        {
            SendRPC((int)RPC.ReqSetInfChlPlayTimes, times);
        }
        [EntityRPC(ID = (int)RPC.ReqResetInfChl)]
        protected virtual void OnRPCReqResetInfChl(int levelID) { }
        public void SendRPCReqResetInfChl(int levelID)
        {
            SendRPC((int)RPC.ReqResetInfChl, levelID);
        }

        /// <summary>
        /// Upgrading sends the main character's ID and an array of material character IDs as two
        /// arguments. The reply returns success, a perfect flag and the updated main character.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqUpgradeChar)]
        protected virtual void OnRPCReqUpgradeChar(UInt64 mainChar, UInt64[] materialChars) { }
        public void SendRPCReqUpgradeChar(UInt64 mainChar, UInt64[] materialChars)
        {
            SendRPC((int)RPC.ReqUpgradeChar, mainChar, materialChars);
        }

        [EntityRPC(ID = (int)RPC.ResUpgradeChar)]
        protected virtual void OnRPCResUpgradeChar(bool success, bool bePerfect, CharInfoData mainChar) { }
        public void SendRPCResUpgradeChar(bool success, bool bePerfect, CharInfoData mainChar)
        {
            SendRPC((int)RPC.ResUpgradeChar, success, bePerfect, mainChar);
        }

        /// <summary>
        /// ReqEvolveChar sends a single character ID.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqEvolveChar)]
        protected virtual void OnRPCReqEvolveChar(UInt64 charID)
        {
        }
        public void SendRPCReqEvolveChar(UInt64 charID)
        {
            SendRPC((int)RPC.ReqEvolveChar, charID);
        }

        /// <summary>
        /// The evolve reply adds modifyTroops, a byte array whose elements have the same type as a
        /// troop index.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResEvolveChar)]
        protected virtual void OnRPCResEvolveChar(bool success, CharInfoData charInfo, byte[] modifyTroops)
        {
        }
        public void SendRPCResEvolveChar(bool success, CharInfoData charInfo, byte[] modifyTroops)
        {
            SendRPC((int)RPC.ResEvolveChar, success, charInfo, modifyTroops);
        }

        /// <summary>
        /// ReqEquipInfo has no payload. The reply is cast to object so the EquipInfoData array
        /// arrives as one argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqEquipInfo)]
        protected virtual void OnRPCReqEquipInfo() { }
        public void SendRPCReqEquipInfo()
        {
            SendRPC((int)RPC.ReqEquipInfo);
        }

        [EntityRPC(ID = (int)RPC.ResEquipInfo)]
        protected virtual void OnRPCResEquipInfo(EquipInfoData[] info) { }
        public void SendRPCResEquipInfo(EquipInfoData[] info)
        {
            SendRPC((int)RPC.ResEquipInfo, (Object)info);
        }

        /// <summary>
        /// Mounting pairs a character ID with an equipment ID. The reply is only the updated
        /// CharInfoData, with no success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqEquipMount)]
        protected virtual void OnRPCReqEquipMount(UInt64 charID, UInt64 equipID) { }
        public void SendRPCReqEquipMount(UInt64 charID, UInt64 equipID)
        {
            SendRPC((int)RPC.ReqEquipMount, charID, equipID);
        }

        [EntityRPC(ID = (int)RPC.ResEquipMount)]
        protected virtual void OnRPCResEquipMount(CharInfoData charInfo) { }
        public void SendRPCResEquipMount(CharInfoData charInfo)
        {
            SendRPC((int)RPC.ResEquipMount, charInfo);
        }

        /// <summary>
        /// ReqRevival carries a UInt64 mallPoint. The reply is only a success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqRevival)]
        protected virtual void OnRPCReqRevival(UInt64 mallPoint) { }
        public void SendRPCReqRevival(UInt64 mallPoint)
        {
            SendRPC((int)RPC.ReqRevival, mallPoint);
        }

        [EntityRPC(ID = (int)RPC.ResRevival)]
        protected virtual void OnRPCResRevival(bool success) { }
        public void SendRPCResRevival(bool success)
        {
            SendRPC((int)RPC.ResRevival, success);
        }

        /// <summary>
        /// Selling names the item by an Int32 item type and a UInt64 uid. The reply,
        /// ResConsumeItem, echoes both and adds a success flag in front and a UInt32 type ID at the
        /// end.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSell)]
        protected virtual void OnRPCReqSell(Int32 itemType, UInt64 uid) { }
        public void SendRPCReqSell(Int32 itemType, UInt64 uid)
        {
            SendRPC((int)RPC.ReqSell, itemType, uid);
        }

        [EntityRPC(ID = (int)RPC.ResConsumeItem)]
        protected virtual void OnRPCResConsumeItem(bool success, Int32 itemType, UInt64 uid, UInt32 typeID) { }
        public void SendRPCResConsumeItem(bool success, Int32 itemType, UInt64 uid, UInt32 typeID)
        {
            SendRPC((int)RPC.ResConsumeItem, success, itemType, uid, typeID);
        }

        /// <summary>
        /// ReqStartWorldBoss sends a round ID and a game point value. The reply echoes the round ID
        /// first, then success, an error message, a finished flag and the boss HP as an Int32.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqStartWorldBoss)]
        protected virtual void OnRPCReqStartWorldBoss(UInt64 roundID, UInt64 gamePoint) { }
        public void SendRPCReqStartWorldBoss(UInt64 roundID, UInt64 gamePoint)
        {
            SendRPC((int)RPC.ReqStartWorldBoss, roundID, gamePoint);
        }

        [EntityRPC(ID = (int)RPC.ResStartWorldBoss)]
        protected virtual void OnRPCResStartWorldBoss(UInt64 roundID, bool success, string errMsg, bool beFinished, Int32 curBossHP) { }
        public void SendRPCResStartWorldBoss(UInt64 roundID, bool success, string errMsg, bool beFinished, Int32 curBossHP)
        {
            SendRPC((int)RPC.ResStartWorldBoss, roundID, success, errMsg, beFinished, curBossHP);
        }

        /// <summary>
        /// ReqEndWorldBoss sends the round ID and an Int32 rating. The reply extends the start
        /// reply with the real damage dealt and a last-hit flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqEndWorldBoss)]
        protected virtual void OnRPCReqEndWorldBoss(UInt64 roundID, Int32 rating) { }
        public void SendRPCReqEndWorldBoss(UInt64 roundID, Int32 rating)
        {
            SendRPC((int)RPC.ReqEndWorldBoss, roundID, rating);
        }

        [EntityRPC(ID = (int)RPC.ResEndWorldBoss)]
        protected virtual void OnRPCResEndWorldBoss(UInt64 roundID, bool success, string errMsg, bool beFinished, Int32 curBossHP, Int32 realDamage, bool lastHit) { }
        public void SendRPCResEndWorldBoss(UInt64 roundID, bool success, string errMsg, bool beFinished, Int32 curBossHP, Int32 realDamage, bool lastHit)
        {
            SendRPC((int)RPC.ResEndWorldBoss, roundID, success, errMsg, beFinished, curBossHP, realDamage, lastHit);
        }

        /// <summary>
        /// ReqWorldBossInfo has no payload. The reply carries a single WBInfoData.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqWorldBossInfo)]
        protected virtual void OnRPCReqWorldBossInfo() { }
        public void SendRPCReqWorldBossInfo()
        {
            SendRPC((int)RPC.ReqWorldBossInfo);
        }

        [EntityRPC(ID = (int)RPC.ResWorldBossInfo)]
        protected virtual void OnRPCResWorldBossInfo(WBInfoData wbData) { }
        public void SendRPCResWorldBossInfo(WBInfoData wbData)
        {
            SendRPC((int)RPC.ResWorldBossInfo, wbData);
        }

        /// <summary>
        /// ReqWBPlayerInfo asks about a specific round by its ID. ReqCurWBPlayerInfo below takes no
        /// round ID, yet both replies carry the same WBPlayerInfoData type.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqWBPlayerInfo)]
        protected virtual void OnRPCReqWBPlayerInfo(UInt64 roundID) { }
        public void SendRPCReqWBPlayerInfo(UInt64 roundID)
        {
            SendRPC((int)RPC.ReqWBPlayerInfo, roundID);
        }

        [EntityRPC(ID = (int)RPC.ResWBPlayerInfo)]
        protected virtual void OnRPCResWBPlayerInfo(WBPlayerInfoData wbPlayerData) { }
        public void SendRPCResWBPlayerInfo(WBPlayerInfoData wbPlayerData)
        {
            SendRPC((int)RPC.ResWBPlayerInfo, wbPlayerData);
        }

        [EntityRPC(ID = (int)RPC.ReqCurWBPlayerInfo)]
        protected virtual void OnRPCReqCurWBPlayerInfo() { }
        public void SendRPCReqCurWBPlayerInfo()
        {
            SendRPC((int)RPC.ReqCurWBPlayerInfo);
        }

        [EntityRPC(ID = (int)RPC.ResCurWBPlayerInfo)]
        protected virtual void OnRPCResCurWBPlayerInfo(WBPlayerInfoData wbPlayerData) { }
        public void SendRPCResCurWBPlayerInfo(WBPlayerInfoData wbPlayerData)
        {
            SendRPC((int)RPC.ResCurWBPlayerInfo, wbPlayerData);
        }

        /// <summary>
        /// The top-rank and self-rank requests have no payload and are both answered with a
        /// WBPlayerInfoData array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqWBTopRank)]
        protected virtual void OnRPCReqWBTopRank() { }
        public void SendRPCReqWBTopRank()
        {
            SendRPC((int)RPC.ReqWBTopRank);
        }

        [EntityRPC(ID = (int)RPC.ResWBTopRank)]
        protected virtual void OnRPCResWBTopRank(WBPlayerInfoData[] wbPlayerInfos) { }
        public void SendRPCResWBTopRank(WBPlayerInfoData[] wbPlayerInfos)
        {
            SendRPC((int)RPC.ResWBTopRank, wbPlayerInfos);
        }

        [EntityRPC(ID = (int)RPC.ReqWBSelfRank)]
        protected virtual void OnRPCReqWBSelfRank() { }
        public void SendRPCReqWBSelfRank()
        {
            SendRPC((int)RPC.ReqWBSelfRank);
        }

        [EntityRPC(ID = (int)RPC.ResWBSelfRank)]
        protected virtual void OnRPCResWBSelfRank(WBPlayerInfoData[] wbPlayerInfos) { }
        public void SendRPCResWBSelfRank(WBPlayerInfoData[] wbPlayerInfos)
        {
            SendRPC((int)RPC.ResWBSelfRank, wbPlayerInfos);
        }

        /// <summary>
        /// ReqSetWBRating sends the same round ID and rating as ReqEndWorldBoss, and its reply has
        /// the same seven-field payload as ResEndWorldBoss. Only the RPC ID tells the two apart.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSetWBRating)]
        protected virtual void OnRPCReqSetWBRating(UInt64 roundID, Int32 rating) { }
        public void SendRPCReqSetWBRating(UInt64 roundID, Int32 rating)
        {
            SendRPC((int)RPC.ReqSetWBRating, roundID, rating);
        }

        [EntityRPC(ID = (int)RPC.ResSetWBRating)]
        protected virtual void OnRPCResSetWBRating(UInt64 roundID, bool success, string errMsg, bool beFinished, Int32 curBossHP, Int32 realDamage, bool lastHit) { }
        public void SendRPCResSetWBRating(UInt64 roundID, bool success, string errMsg, bool beFinished, Int32 curBossHP, Int32 realDamage, bool lastHit)
        {
            SendRPC((int)RPC.ResSetWBRating, roundID, success, errMsg, beFinished, curBossHP, realDamage, lastHit);
        }

        /// <summary>
        /// ReqSetWBPlayTimes takes an Int32 count and has no reply ID in the enum.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSetWBPlayTimes)]
        protected virtual void OnRPCReqSetWBPlayTimes(Int32 times) { }
        public void SendRPCReqSetWBPlayTimes(Int32 times)
        {
            SendRPC((int)RPC.ReqSetWBPlayTimes, times);
        }

        /// <summary>
        /// ReqMallDayLimited has no payload. Its reply is a MallDayLimitedData array, cast to
        /// object so it stays one argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqMallDayLimited)]
        protected virtual void OnRPCReqMallDayLimited() { }
        public void SendRPCReqMallDayLimited()
        {
            SendRPC((int)RPC.ReqMallDayLimited);
        }

        [EntityRPC(ID = (int)RPC.ResMallDayLimited)]
        protected virtual void OnRPCResMallDayLimited(MallDayLimitedData[] dayLimitedData) { }
        public void SendRPCResMallDayLimited(MallDayLimitedData[] dayLimitedData)
        {
            SendRPC((int)RPC.ResMallDayLimited, (Object)dayLimitedData);
        }

        /// <summary>
        /// ReqLog (125) sends a single string and has no reply.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqLog)]
        protected virtual void OnRPCReqLog(string logString) { }
        public void SendRPCReqLog(string logString)
        {
            SendRPC((int)RPC.ReqLog, logString);
        }

        /// <summary>
        /// ReqAchievement and ReqActiveMission have no payload. Their replies are
        /// MissionConditionData and MissionData arrays, each cast to object so it stays one
        /// argument.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqAchievement)]
        protected virtual void OnRPCReqAchievement() { }
        public void SendRPCReqAchievement()
        {
            SendRPC((int)RPC.ReqAchievement);
        }

        [EntityRPC(ID = (int)RPC.ResAchievement)]
        protected virtual void OnRPCResAchievement(MissionConditionData[] data) { }
        public void SendRPCResAchievement(MissionConditionData[] data)
        {
            SendRPC((int)RPC.ResAchievement, (Object)data);
        }

        [EntityRPC(ID = (int)RPC.ReqActiveMission)]
        protected virtual void OnRPCReqActiveMission() { }
        public void SendRPCReqActiveMission()
        {
            SendRPC((int)RPC.ReqActiveMission);
        }

        [EntityRPC(ID = (int)RPC.ResActiveMission)]
        protected virtual void OnRPCResActiveMission(MissionData[] data) { }
        public void SendRPCResActiveMission(MissionData[] data)
        {
            SendRPC((int)RPC.ResActiveMission, (Object)data);
        }

        /// <summary>
        /// ReqSpecAchievement sends condition types and condition values as two separate Int32
        /// arrays.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSpecAchievement)]
        protected virtual void OnRPCReqSpecAchievement(Int32[] conditionTypes, Int32[] conditionValues) { }
        public void SendRPCReqSpecAchievement(Int32[] conditionTypes, Int32[] conditionValues)
        {
            SendRPC((int)RPC.ReqSpecAchievement, conditionTypes, conditionValues);
        }

        [EntityRPC(ID = (int)RPC.ResSpecAchievement)]
        protected virtual void OnRPCResSpecAchievement(MissionConditionData[] data) { }
        public void SendRPCResSpecAchievement(MissionConditionData[] data)
        {
            SendRPC((int)RPC.ResSpecAchievement, (Object)data);
        }
        
        /// <summary>
        /// Updating achievements sends a MissionConditionData array as one argument. The reply is a
        /// single ok flag covering the whole array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqUpdateAchievement)]
        protected virtual void OnRPCReqUpdateAchievement(MissionConditionData[] data) { }
        public void SendRPCReqUpdateAchievement(MissionConditionData[] data)
        {
            SendRPC((int)RPC.ReqUpdateAchievement, (Object)data);
        }

        [EntityRPC(ID = (int)RPC.ResUpdateAchievement)]
        protected virtual void OnRPCResUpdateAchievement(bool ok) { }
        public void SendRPCResUpdateAchievement(bool ok)
        {
            SendRPC((int)RPC.ResUpdateAchievement, ok);
        }

        /// <summary>
        /// ReqUpdateMission sends a MissionData array. The reply returns three arrays, mission IDs,
        /// success flags and reasons, as three separate arguments.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqUpdateMission)]
        protected virtual void OnRPCReqUpdateMission(MissionData[] missions) { }
        public void SendRPCReqUpdateMission(MissionData[] missions)
        {
            SendRPC((int)RPC.ReqUpdateMission, (Object)missions);
        }

        [EntityRPC(ID = (int)RPC.ResUpdateMission)]
        protected virtual void OnRPCResUpdateMission(int[] missionID, bool[] success, int[] reason) { }
        public void SendRPCResUpdateMission(int[] missionID, bool[] success, int[] reason)
        {
            SendRPC((int)RPC.ResUpdateMission, missionID, success, reason);
        }

        /// <summary>
        /// ReqCheckActiveMission checks one mission ID. The reply echoes that ID with an active
        /// flag and an int reason.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCheckActiveMission)]
        protected virtual void OnRPCReqCheckActiveMission(int missionID) { }
        public void SendRPCReqCheckActiveMission(int missionID)
        {
            SendRPC((int)RPC.ReqCheckActiveMission, missionID);
        }

        [EntityRPC(ID = (int)RPC.ResCheckActiveMission)]
        protected virtual void OnRPCResCheckActiveMission(int missionID, bool beActived, int reason) { }
        public void SendRPCResCheckActiveMission(int missionID, bool beActived, int reason)
        {
            SendRPC((int)RPC.ResCheckActiveMission, missionID, beActived, reason);
        }

        /// <summary>
        /// ReqCheckMissionComplete takes an int array of mission IDs, cast to object. The reply
        /// uses the same three-array shape as ResUpdateMission.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCheckMissionComplete)]
        protected virtual void OnRPCReqCheckMissionComplete(int[] missionID) { }
        public void SendRPCReqCheckMissionComplete(int[] missionID)
        {
            SendRPC((int)RPC.ReqCheckMissionComplete, (Object)missionID);
        }

        [EntityRPC(ID = (int)RPC.ResCheckMissionComplete)]
        protected virtual void OnRPCResCheckMissionComplete(int[] missionID, bool[] success, int[] reason) { }
        public void SendRPCResCheckMissionComplete(int[] missionID, bool[] success, int[] reason)
        {
            SendRPC((int)RPC.ResCheckMissionComplete, missionID, success, reason);
        }

        /// <summary>
        /// ReqGetMissionReward takes an array of mission IDs. The reply adds an already-claimed
        /// flag array between the success flags and the reasons, giving four arrays.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetMissionReward)]
        protected virtual void OnRPCReqGetMissionReward(int[] missionID) { }
        public void SendRPCReqGetMissionReward(int[] missionID)
        {
            SendRPC((int)RPC.ReqGetMissionReward, (Object)missionID);
        }

        [EntityRPC(ID = (int)RPC.ResGetMissionReward)]
        protected virtual void OnRPCResGetMissionReward(int[] missionID, bool[] success, bool[] alreadyGetReward, int[] reason) { }
        public void SendRPCResGetMissionReward(int[] missionID, bool[] success, bool[] alreadyGetReward, int[] reason)
        {
            SendRPC((int)RPC.ResGetMissionReward, missionID, success, alreadyGetReward, reason);
        }

        /// <summary>
        /// ReqGetMemberInfoData asks for a member by UInt64 ID. The reply is a single
        /// MemberInfoData.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetMemberInfoData)]
        protected virtual void OnRPCReqGetMemberInfoData(UInt64 memberID) { }
        public void SendRPCReqGetMemberInfoData(UInt64 memberID)
        {
            SendRPC((int)RPC.ReqGetMemberInfoData, memberID);
        }

        [EntityRPC(ID = (int)RPC.ResGetMemberInfoData)]
        protected virtual void OnRPCResGetMemberInfoData(MemberInfoData data) { }
        public void SendRPCResGetMemberInfoData(MemberInfoData data)
        {
            SendRPC((int)RPC.ResGetMemberInfoData, data);
        }

        /// <summary>
        /// The request takes typeID as an Int32, but the reply carries it as a UInt32 together with
        /// the type and an Int32 count.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetItemCount)]
        protected virtual void OnRPCReqGetItemCount(Int32 type, Int32 typeID) { }
        public void SendRPCReqGetItemCount(Int32 type, Int32 typeID)
        {
            SendRPC((int)RPC.ReqGetItemCount, type, typeID);
        }

        [EntityRPC(ID = (int)RPC.ResGetItemCount)]
        protected virtual void OnRPCResGetItemCount(Int32 type, UInt32 typeID, Int32 count) { }
        public void SendRPCResGetItemCount(Int32 type, UInt32 typeID, Int32 count)
        {
            SendRPC((int)RPC.ResGetItemCount, type, typeID, count);
        }

        /// <summary>
        /// ReqGetPVERewardAgain has no payload. The reply returns a result flag, one loot entry and
        /// an array of remaining loot.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetPVERewardAgain)]
        protected virtual void OnRPCReqGetPVERewardAgain() { }
        public void SendRPCReqGetPVERewardAgain()
        {
            SendRPC((int)RPC.ReqGetPVERewardAgain);
        }

        [EntityRPC(ID = (int)RPC.ResGetPVERewardAgain)]
        protected virtual void OnRPCResGetPVERewardAgain(bool result, LootInfoData realRs, LootInfoData[] remainItem) { }
        public void SendRPCResGetPVERewardAgain(bool result, LootInfoData realRs, LootInfoData[] remainItem)
        {
            SendRPC((int)RPC.ResGetPVERewardAgain, result, realRs, remainItem);
        }

        /// <summary>
        /// The handler name repeats Req, but it is bound to ReqTotalProductID (144). The request
        /// has no payload.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqTotalProductID)]
        protected virtual void OnRPCReqReqTotalProductID() {}
        public void SendRPCReqTotalProductID()
        {
            SendRPC((int)RPC.ReqTotalProductID);
        }

        /// <summary>
        /// The reply sends a uint array of cash item IDs and a string array of product IDs as two
        /// separate arguments.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResTotalProductID)]
        protected virtual void OnRPCResTotalProductID(uint[] cashItemIds, string[] productIDs) { }
        public void SendRPCResTotalProductID(uint[] cashItemIds, string[] productIDs)
        {
            SendRPC((int)RPC.ResTotalProductID, cashItemIds, productIDs);
        }

        /// <summary>
        /// ResCreateBillingOrder carries a single BillingData.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResCreateBillingOrder)]
        protected virtual void OnRPCResCreateBillingOrder(BillingData billingData) { }
        public void SendRPCResCreateBillingOrder(BillingData billingData)
        {
            SendRPC((int)RPC.ResCreateBillingOrder, billingData);
        }

        /// <summary>
        /// ReqUpdateBillingState sends a result flag and a BillingData, and its reply uses the same
        /// shape.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqUpdateBillingState)]
        protected virtual void OnRPCReqUpdateBillingState(bool result, BillingData billingData) { }
        public void SendRPCReqUpdateBillingState(bool result, BillingData billingData)
        {
            SendRPC((int)RPC.ReqUpdateBillingState, result, billingData);
        }

        [EntityRPC(ID = (int)RPC.ResUpdateBillingState)]
        protected virtual void OnRPCResUpdateBillingState(bool result, BillingData billingData) { }
        public void SendRPCResUpdateBillingState(bool result, BillingData billingData)
        {
            SendRPC((int)RPC.ResUpdateBillingState, result, billingData);
        }

        /// <summary>
        /// Composing takes two character IDs. The reply returns success, the new character's ID and
        /// type ID, and then both input IDs again.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqCharCompose)]
        protected virtual void OnRPCReqCharCompose(UInt64 charID1, UInt64 charID2) { }
        public void SendRPCReqCharCompose(UInt64 charID1, UInt64 charID2)
        {
            SendRPC((int)RPC.ReqCharCompose, charID1, charID2);
        }

        [EntityRPC(ID = (int)RPC.ResCharCompose)]
        protected virtual void OnRPCResCharCompose(bool success, UInt64 newCharID, UInt32 newCharTypeID, UInt64 inputCharID1, UInt64 inputCharID2) { }
        public void SendRPCResCharCompose(bool success, UInt64 newCharID, UInt32 newCharTypeID, UInt64 inputCharID1, UInt64 inputCharID2)
        {
            SendRPC((int)RPC.ResCharCompose, success, newCharID, newCharTypeID, inputCharID1, inputCharID2);
        }

        /// <summary>
        /// ReqConfirmMsg has no payload. Its reply is a ConfirmMsgData array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqConfirmMsg)]
        protected virtual void OnRPCReqConfirmMsg() { }
        public void SendRPCReqConfirmMsg()
        {
            SendRPC((int)RPC.ReqConfirmMsg);
        }

        [EntityRPC(ID = (int)RPC.ResConfirmMsg)]
        protected virtual void OnRPCResConfirmMsg(ConfirmMsgData[] confirmData) { }
        public void SendRPCResConfirmMsg(ConfirmMsgData[] confirmData)
        {
            SendRPC((int)RPC.ResConfirmMsg, confirmData);
        }

        /// <summary>
        /// ReqSyncProperty (155) has no payload. Its reply carries only an isComplete flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqSyncProperty)]
        protected virtual void OnRPCReqSyncProperty() { }
        public void SendRPCReqSyncProperty()
        {
            SendRPC((int)RPC.ReqSyncProperty);
        }

        [EntityRPC(ID = (int)RPC.ResSyncProperty)]
        protected virtual void OnRPCResSyncProperty(bool isComplete) { }
        public void SendRPCResSyncProperty(bool isComplete)
        {
            SendRPC((int)RPC.ResSyncProperty, isComplete);
        }


        /// <summary>
        /// GMCommand uses ID int.MaxValue and carries one command string.
        /// </summary>
        [EntityRPC(ID = (int)RPC.GMCommand)]
        protected virtual void OnRPCGMCommand(string cmd) { }
        public void SendRPCGMCommand(string cmd)
        {
            SendRPC((int)RPC.GMCommand, cmd);
        }
        #endregion

        #region 账号绑定协议
        /// <summary>
        /// ReqGetBoundAccount (159) has no payload. The reply returns the bound account types as a
        /// ushort array.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetBoundAccount)]
        protected virtual void OnRPCReqGetBoundAccount() { }
        public void SendRPCReqGetBoundAccount()
        {
            SendRPC((int)RPC.ReqGetBoundAccount);
        }

        [EntityRPC(ID = (int)RPC.ResGetBoundAccount)]
        protected virtual void OnRPCResGetBoundAccount(ushort[] accountTypes) { }
        public void SendRPCResGetBoundAccount(ushort[] accountTypes)
        {
            SendRPC((int)RPC.ResGetBoundAccount, accountTypes);
        }

        /// <summary>
        /// Binding sends an account string and a ushort account type. The reply returns an
        /// oldMemberID and a success flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqBindAccount)]
        protected virtual void OnRPCReqBindAccount(string account, ushort accountType) { }
        public void SendRPCReqBindAccount(string account, ushort accountType)
        {
            SendRPC((int)RPC.ReqBindAccount, account, accountType);
        }

        [EntityRPC(ID = (int)RPC.ResBindAccount)]
        protected virtual void OnRPCResBindAccount(ulong oldMemberID, bool isSuccess) { }
        public void SendRPCResBindAccount(ulong oldMemberID, bool isSuccess)
        {
            SendRPC((int)RPC.ResBindAccount, oldMemberID, isSuccess);
        }
        /// <summary>
        /// ReqGetBoundMember takes the same account string and type as ReqBindAccount. The reply
        /// returns a member ID and a dbIsSuccess flag.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetBoundMember)]
        protected virtual void OnRPCReqGetBoundMember(string account, ushort accountType) { }
        public void SendRPCReqGetBoundMember(string account, ushort accountType)
        {
            SendRPC((int)RPC.ReqGetBoundMember, account, accountType);
        }

        [EntityRPC(ID = (int)RPC.ResGetBoundMember)]
        protected virtual void OnRPCResGetBoundMember(ulong memberID, bool dbIsSuccess) { }
        public void SendRPCResGetBoundMember(ulong memberID, bool dbIsSuccess)
        {
            SendRPC((int)RPC.ResGetBoundMember, memberID, dbIsSuccess);
        }
        #endregion

        #region 观看广告协议

        /// <summary>
        /// Unlike the rest of the class, this region declares handlers only, with no Send helpers
        /// for these four IDs. The cooldown request has no payload.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ReqGetWatchCMCooldown)]
        protected virtual void OnRPCReqGetWatchCMCooldown() { }

        /// <summary>
        /// The cooldown reply carries the remaining time as a TimeSpan and the time of the last
        /// watch as a DateTime.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResGetWatchCMCooldown)]
        protected virtual void OnRPCResGetWatchCMCooldown(TimeSpan remainTime, DateTime lastWatchTime) { }

        [EntityRPC(ID = (int)RPC.ReqGetWatchCMReward)]
        protected virtual void OnRPCReqGetWatchCMReward() { }

        /// <summary>
        /// ResGetWatchCMReward (168) carries only a success flag and answers ReqGetWatchCMReward,
        /// which has no payload.
        /// </summary>
        [EntityRPC(ID = (int)RPC.ResGetWatchCMReward)]
        protected virtual void OnRPCResGetWatchCMReward(bool isSuccess)
        {
        }

        #endregion
    }//LobbyAgentBase
}//namespace Zenlebex.Sqs.Common.Sync.LobbyView
