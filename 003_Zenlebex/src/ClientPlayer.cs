/*
 * Local player actor that keeps each troop's three character slots, switches the active troop, and
 * reapplies team bonuses and skill behavior trees when the active troop changes. It also tracks
 * the character book and bag, VIP level, deposit record, item counts and event flags. Server
 * callbacks are hooked in the constructor and unhooked in DeSpawn. ReplaceTroopInfo stores a troop
 * and requests any member whose data is not loaded yet. The current troop is assigned only once
 * every non-zero member is in PlayerCharacters. That assignment strips the old bonuses, applies
 * the new ones, rebuilds skill trees, switches to the leader and notifies listeners, in that
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;
using Zenlebex.Sqs.Protocol;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Framework.Logging;
using ExitGames.Client.Photon;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.AttributeDatas;

public class ClientPlayer : Player
{
	/// <summary>
	/// Key under which the global cooldown lives in the same cooldown table as per-skill entries;
	/// SetSkillCDTime writes it and IsGCD reads it.
	/// </summary>
	private const int _GCDID = -1;

	private List<ItemInfoData> _itemInfoList;

	public enum CharacterStarTypes
	{
		Star1 = 4,
		Star2 = 5,
		Star3 = 6,
		Star4 = 7,
		Star5 = 8,
		Star6 = 9
	}

	public TroopInfoChangedDelegate OnCurrentTroopInfoChanged;
	/// <summary>
	/// Starts as an empty delegate so ReplaceTroopInfo can invoke it without a null check; the
	/// other events here start null and are checked before each call.
	/// </summary>
	public TroopInfoChangedDelegate OnTroopInfoChanged = delegate { };
	public TroopInfoContextChangedDelegate OnTroopInfoContextChanged;
	public CharBookChangedDelegate OnCharBookChanged;
	public CharBagChangedDelegate OnCharBagChanged;
	public PVPDefenceTroopInfoChangedDelegate OnPVPDefenceTroopInfoChanged = delegate { };
	public System.Action OnAutoControlChanged;//自动操控发国际开关触发
	public System.Action OnItemInfoChanged;//物品信息改变触发。

	/// <summary>
	/// Maps item type ID to stacked count; read by IsItemExist and GetItemCountByType.
	/// </summary>
	private Dictionary<uint, int> _itemTypeStack = new Dictionary<uint, int>();

	public ClientPlayer(ulong accountID, string name, byte currentTroopIndex, int vipLv, bool isUseFB = false)
	{
		AccountID = accountID;
		Name = name;
		CurrentTroopIndex = currentTroopIndex;
		TroopInfos = new Dictionary<byte, TroopInfo>();
		_skillBTs = new Dictionary<int, BehaviorTree>();
		IsLoginByFB = isUseFB;
		VIPLv = vipLv;
		VIP = new VIPOption(vipLv);
		_behaviorTree = new PlayerBehaviorTree(this);
		// These four subscriptions are removed one for one in DeSpawn; any handler added here
		// needs a matching removal there, or server events keep reaching a despawned player.
		Server.Agent.OnCurrentTroopInfoChanged += CurrentTroopInfoChanged;
		Server.LobbyView.Agent.OnGetCharBookInfo += OnGetCharBookInfo;
		CharacterManager.PlayerCharacterRefreshDelegate += OnGetCharBagChanged;
		Server.Agent.AddPropertyChangeHandler(10, VipLvChangeHandler);
	}

	public int ItemListCount { get; private set; }

	public int ItemTypeCount { get; private set; }

	/// <summary>
	/// 累积充值，用于vip查看
	/// </summary>
	/// <value>The deposit record.</value>
	public ulong DepositRecord { get; private set; } 

	/// <summary>
	/// Snapshot of the previous troop passed to OnCurrentTroopInfoChanged and ClearTeamBonus; it
	/// starts as index 0 with three zero slots, so the first assignment strips nothing.
	/// </summary>
	private TroopInfo _oldTroopInfo = new TroopInfo(0);
	private TroopInfo _currentTroopInfo;
	public TroopInfo CurrentTroopInfo
	{
		get
		{
			return _currentTroopInfo;
		}
		private set
		{
			// Order matters: bonuses computed for the old members are removed before the swap, and
			// new ones are added after it. Then skill trees are rebuilt, the leader is selected
			// and listeners are told. The snapshot's CharList is cloned only afterwards, so
			// listeners still see the previous members. value must be non-null and every non-zero
			// member must be loaded, since AddTeamBonus indexes PlayerCharacters directly.
			if (_currentTroopInfo != null && _oldTroopInfo != null)
			{
				_oldTroopInfo.TroopIndex = _currentTroopInfo.TroopIndex;
			}
			ClearTeamBonus(_oldTroopInfo);
			_currentTroopInfo = value;
			AddTeamBonus();

			CurrentTroopInfoChanged();
			if (OnCurrentTroopInfoChanged != null)
			{
				OnCurrentTroopInfoChanged(_oldTroopInfo, _currentTroopInfo);
			}
			_oldTroopInfo.CharList = (ulong[])_currentTroopInfo.CharList.Clone();
		}
	}

	public int CurrentCharIndex
	{
		// Slot of the active character in the current troop, or -1 if absent; e.g. CharList {11,
		// 22, 0} with current character 22 gives 1.
		get
		{
			for (int i = 0; i < CurrentTroopInfo.CharList.Length; i++)
			{
				if (CurrentTroopInfo.CharList[i] == base.CurrentCharacterID)
				{
					return i;
				}
			}

			return -1;
		}
	}

	public Dictionary<byte, TroopInfo> TroopInfos { get; private set; }

	private Dictionary<uint, bool> _charBook;
	public Dictionary<uint, bool> CharBook
	{
		get
		{
			return _charBook;
		}

		private set
		{
			_charBook = value;

            if (OnCharBookChanged != null)
            {
                OnCharBookChanged();
            }
		}
	}

    private ulong[] _charBag;
    public ulong[] CharBag
	{
		get
		{
			return _charBag;
		}

        private set
        {
            _charBag = value;

            if (OnCharBagChanged != null)
            {
                OnCharBagChanged();
            }
        }
    }

	public int MaxTroopAmount
	{
		get
		{
			return Server.Agent.MaxTroopAmount;
		}
	}

	public override Actor Target
	{
		// A dead actor is refused and the old target stays. Otherwise the old target is told it
		// lost this player before the base assignment, and the new one is told after it.
		set
		{
			if (value != null && value.IsDead)
			{
				CommonLogger.Error("cannot set dead be target !!!!!!!");
				return;
			}

			if (Target != null)
			{
				Target.OnDisTargeted(this);
			}

			base.Target = value;

			if (Target != null)
			{
				Target.OnTargeted(this);
				// 这个aggro是玩家打怪的仇恨数值。在伤害队列里算
				AggroManager.Instance.SetAggroTarget(this, value);
			}
		}

		get
		{
			return base.Target;
		}
	}

	public int VIPLv { get; private set; }

	public VIPOption VIP { get; private set; }

	public override int HP
	{
		get
		{
			return base.HP;
		}
		set
		{
			base.HP = value;

			// Guards the ratio against a zero MaxHP; e.g. 250 of 1000 reports 0.25.
			if (base.MaxHP != 0)
			{
				EventCenter.InvokeAttributeChangedEvent(ID, AttributeCompareCondition.AttributeType.HP, (float)value / MaxHP);
			}
		}
	}

	private Texture _playerPhoto;
	public Texture PlayerPhoto
	{
		get
		{
			// Loaded once and cached; if the account-linked picture is null, the lookup is retried
			// on the next read.
			if (_playerPhoto == null)
			{
				if (!IsLoginByFB)
				{
					_playerPhoto = ResourceManager.GetAsset("Prefabs/UI/PlayerPhoto/DefaultPhoto", typeof(Texture)) as Texture;
				}
				else
				{
					_playerPhoto = FBManager.UserPic;
                }
            }

			return _playerPhoto;

		}
	}

	public bool IsLoginByFB { get; private set; }

	private bool _enableAutoControl;
	public bool EnableAutoControl
	{
		get
		{
			return _enableAutoControl;
		}

		set
		{
			// Listeners fire on every assignment, even when the value is unchanged.
			_enableAutoControl = value;
			if (OnAutoControlChanged != null)
			{
				OnAutoControlChanged();
			}
		}
	}

	public virtual void StopSkill()//打断技能释放
	{
		// Resets the enabled skill's own tree, returns to SkillAttack0, then resets the main tree
		// and drops its sub-trees so no queued skill resumes.
		int skillID = GetSkillID(EnabledSkill);
		BehaviorTree skillBT;
		if (_skillBTs.TryGetValue(skillID, out skillBT))
		{
			skillBT.Reset();
		}
		
		EnabledSkill = AttackType.SkillAttack0;
		if (_behaviorTree != null)
		{
			_behaviorTree.Reset();
			_behaviorTree.SubBehaviorTrees.Clear();
		}
	}

	public override void StopBehavior()
	{
		// Skill interruption runs before effect states are cleared and before the base stop.
		StopSkill();
		ActorStateManager.ClearAllEffectState();
		base.StopBehavior();
	}

	public bool ChangeCharacterByIndex(int i)
	{
		// Only the upper bound is checked, so i must be non-negative; an empty slot passes ID 0 on
		// to ChangeCharacter.
		if (i < CurrentTroopInfo.CharList.Length)
			return ChangeCharacter(CurrentTroopInfo.CharList[i]);
		return false;
	}

	public PlayerCharacter GetCharacter(ulong charID)
	{
		return CharacterSystemManager.GetPlayerCharacter(AccountID, charID);
	}

	public void RefreshCharBook()
	{
		Server.Agent.ReqCharBook();
	}

	public void SetCurrentTroop(byte troopIndex)
	{
		// When the lobby agent already holds this index, the change is applied locally at once.
		// Otherwise the server is asked, and the result comes back through the handler registered
		// in the constructor.
		if (Server.LobbyView.Agent.CurrentTroopIndex == troopIndex)
		{
			CurrentTroopInfoChanged(troopIndex);
		}
		else
		{
			Server.Agent.SetCurrentTroop(troopIndex);
		}
	}

	public void SetTroopInfo(byte troopIndex, ulong char0, ulong char1, ulong char2)
	{
		// TroopInfoChanged runs as the completion callback with the server's slot values.
		Server.Agent.SetTroopInfo(troopIndex, char0, char1, char2, TroopInfoChanged);
	}

	public virtual bool IsGCD()
	{
		CDTimeState gcdState = GetSkillCDTime(_GCDID);

		if (gcdState != null && gcdState.CD > 0)
		{
			return true;
		}

		return false;
	}

	public override bool SetSkillCDTime(int skillID)
	{
		// Starts the global cooldown with the skill's GCDTime, then the skill's own CDTime.
		// skillID must exist in the SkillAttributeData table.
		SetSkillCDTime(_GCDID, BaseData<int, SkillAttributeData>.Data[skillID].GCDTime);

		return base.SetSkillCDTime(skillID, BaseData<int, SkillAttributeData>.Data[skillID].CDTime);
	}

	/// <summary>
	/// 替换一个阵型信息
	/// </summary>
	/// <param name="troopInfo">Troop info.</param>
	public void ReplaceTroopInfo(TroopInfo troopInfo)
	{
		// Adds a new troop or overwrites an existing one, but OnTroopInfoChanged fires only on
		// overwrite. Each missing member triggers a character-info request. E.g. {11, 0, 33} with
		// 33 unloaded sends one request and defers the current-troop assignment to
		// AddCharacterWhenAddTroopInfo.
		TroopInfo oldTroopInfo = null;
		if (!TroopInfos.ContainsKey(troopInfo.TroopIndex))
		{
			TroopInfos.Add(troopInfo.TroopIndex, troopInfo);
		}
		else
		{
			oldTroopInfo = TroopInfos[troopInfo.TroopIndex];
			TroopInfos[troopInfo.TroopIndex] = troopInfo;
		}

		bool waitForCharInfo = false;

		foreach (var charID in troopInfo.CharList)
		{
			if (charID == 0)
			{
				continue;
			}

			if (!PlayerCharacters.ContainsKey(charID))
			{
				Server.Agent.ReqCharInfo(charID, AddCharacterWhenAddTroopInfo);
				waitForCharInfo = true;
			}
		}

		if (oldTroopInfo != null)
		{
			OnTroopInfoChanged(oldTroopInfo, TroopInfos[troopInfo.TroopIndex]);
		}

		if (!waitForCharInfo && troopInfo.TroopIndex == CurrentTroopIndex)
		{
			CurrentTroopInfo = troopInfo;
		}
    }

    public void SetPVPDefenceTroop()
    {
        // Copies the current troop's three members into troop slot 50 on the server. The reply's
        // arguments are ignored, and TroopInfos is not updated locally.
        Server.Agent.SetTroopInfo(50, GameNetwork.LocalPlayer.TroopInfos[this.CurrentTroopIndex].CharList[0],
             GameNetwork.LocalPlayer.TroopInfos[this.CurrentTroopIndex].CharList[1],
             GameNetwork.LocalPlayer.TroopInfos[this.CurrentTroopIndex].CharList[2], (troopIndex, char0, char1, char2)=> {
                 OnPVPDefenceTroopInfoChanged();
             });
    }

	/// <summary>
	/// Gets the deposit record asynchronous.
	/// </summary>
	public void GetDepositRecordFromServer(System.Action callback)
	{
		// Callbacks accumulate until the reply arrives; the request is handed to
		// GameNetwork.InitRetry, and OnReceiveMemberInfo calls GameNetwork.DeInit.
		if (callback != null)
		{
			_getMemberInfoCallback += callback;
			Server.Agent.OnGetMemberInfoData += OnReceiveMemberInfo;
			GameNetwork.InitRetry(() =>
				{
					Server.Agent.ReqGetMemberInfoData(Server.Agent.MemberID);
				});
		}
		else
		{
			CommonLogger.Error("Call back can't be null.");
		}
	}

	/// <summary>
	/// An empty delegate lets callbacks be combined with += and is restored after firing, so each
	/// callback runs once.
	/// </summary>
	private System.Action _getMemberInfoCallback = delegate { };

	private void OnReceiveMemberInfo(MemberInfoData data)
	{
		GameNetwork.DeInit();
		// DepositRecord is stored before the callbacks run so they read the new value; the handler
		// then unsubscribes itself.
		DepositRecord = data.DepositValue;
		if (_getMemberInfoCallback != null)
		{
			_getMemberInfoCallback();
			_getMemberInfoCallback = delegate { };
		}
		Server.Agent.OnGetMemberInfoData -= OnReceiveMemberInfo;
	}

	private void CurrentTroopInfoChanged(byte index)
	{
		// The index is set first because ReplaceTroopInfo and AddCharacterWhenAddTroopInfo compare
		// against CurrentTroopIndex. An uncached troop is fetched and routed through
		// ReplaceTroopInfo, which assigns it once its members are loaded.
		CurrentTroopIndex = index;
		if (TroopInfos.ContainsKey(index))
		{
			CurrentTroopInfo = TroopInfos[index];
		}
		else
		{
			var troopInfo = new TroopInfo(index);
			Server.LobbyView.Agent.ReqTroopInfo(CurrentTroopIndex, (troopIndex, char0, char1, char2) =>
			{
				troopInfo.TroopIndex = troopIndex;
				troopInfo.FirstChar = char0;
				troopInfo.SecondChar = char1;
				troopInfo.ThirdChar = char2;
				ReplaceTroopInfo(troopInfo);
			});
		}
	}

	private void CurrentTroopInfoChanged()
	{
		// Character cooldowns are cleared and trees are built once per distinct skill across all
		// loaded members. The character-change skill is added, and then the leader is selected.
		_skillBTs.Clear();
        ClearAllCharCDTimes();
        PlayerCharacter playerChar = null;
        for (int i = 0; i < CurrentTroopInfo.CharList.Length; i++)
        {
            if (PlayerCharacters.ContainsKey(CurrentTroopInfo.CharList[i]))
            {
                playerChar = PlayerCharacters[CurrentTroopInfo.CharList[i]];
                for (int j = 0; j < playerChar.Skills.Count; j++)
                {
                    int skillId = playerChar.Skills[j];
                    if (!_skillBTs.ContainsKey(skillId))
                    {
                        InitSkillBT(skillId);
                    }
                }
            }
        }
        InitSkillBT(SkillChangeChar);

        ChangeCharacter(CurrentTroopInfo.FirstChar);
    }

	private void TroopInfoChanged(byte troopIndex, ulong char0, ulong char1, ulong char2)
	{
		TroopInfo troopInfo;
		// An existing TroopInfo is mutated in place, so ReplaceTroopInfo passes the same object as
		// both old and new to OnTroopInfoChanged.
		if (TroopInfos.ContainsKey(troopIndex))
		{
			troopInfo = TroopInfos[troopIndex];
		}
		else
		{
			troopInfo = new TroopInfo(troopIndex);
		}

		troopInfo.FirstChar = char0;
		troopInfo.SecondChar = char1;
		troopInfo.ThirdChar = char2;
		ReplaceTroopInfo(troopInfo);

        if (OnTroopInfoContextChanged != null)
        {
            OnTroopInfoContextChanged(troopIndex);
        }
	}

	private void AddCharacterWhenAddTroopInfo(CharInfoData charInfoData)
	{
		// Runs once per character-info reply and only checks the current troop, which must already
		// be in TroopInfos. With two members missing, the first reply still finds one absent and
		// waits; the second assigns the troop.
		bool waitForCharInfo = false;
		if (!PlayerCharacters.ContainsKey(charInfoData.CharID))
		{
			PlayerCharacter character = new PlayerCharacter(charInfoData);
			AddCharacter(character);
		}
		TroopInfo playerTroop = TroopInfos[CurrentTroopIndex];
		foreach (var charID in playerTroop.CharList)
		{
			if (charID == 0)
			{
				continue;
			}

			if (!PlayerCharacters.ContainsKey(charID))
			{
				waitForCharInfo = true;
			}
		}

		if (!waitForCharInfo)
		{
			CurrentTroopInfo = playerTroop;
		}
	}

	private void OnGetCharBookInfo(Dictionary<uint, bool> charBook)
	{
		CharBook = charBook;
	}

	private void OnGetCharBagChanged(ulong memberID)
	{
		// memberID is ignored; the bag is rebuilt from CharacterManager on every refresh.
		CharBag = CharacterManager.GetLocalPlayerCharacterIDArray();
	}

	protected override void OnStageExpChanged(ulong variation)
	{
		// Each loaded member of the current troop gains the same variation before the player's own
		// total is updated; empty or unloaded slots are skipped.
		for (int i = 0; i < _currentTroopInfo.CharList.Length; i++)
		{
			if (PlayerCharacters.ContainsKey(_currentTroopInfo.CharList[i]))
			{
				PlayerCharacters[_currentTroopInfo.CharList[i]].Exp += variation;
			}
		}

		base.OnStageExpChanged(variation);
	}

	public bool IsItemExist(uint itemTypeID)
	{
		return _itemTypeStack.ContainsKey(itemTypeID);
	}

	public int GetItemCountByType(uint itemTypeID)
	{
		int ret = 0;

		// TryGetValue leaves ret at 0 for unknown types.
		_itemTypeStack.TryGetValue(itemTypeID, out ret);

		return ret;
	}

    /// <summary>
    /// Three character slots where 0 means empty; slot 0 is the leader used by ResetToLeaderChar
    /// and CheckCharacterIsLeader.
    /// </summary>
    public class TroopInfo
    {
        public byte TroopIndex;
        public ulong Troop_ID;
        public ulong[] CharList = new ulong[3];

        public TroopInfo(byte troopIndex)
        {
            TroopIndex = troopIndex;
        }

        public TroopInfo(byte troopIndex, ulong char0, ulong char1, ulong char2)
        {
            TroopIndex = troopIndex;
            FirstChar = char0;
            SecondChar = char1;
            ThirdChar = char2;
        }

        public ulong FirstChar
        {
            get
            {
                return CharList[0];
            }

            set
            {
                CharList[0] = value;
            }
        }

        public ulong SecondChar
        {
            get
            {
                return CharList[1];
            }

            set
            {
                CharList[1] = value;
            }
        }

        public ulong ThirdChar
        {
            get
            {
                return CharList[2];
            }

            set
            {
                CharList[2] = value;
            }
        }
    }

    public delegate void TroopInfoChangedDelegate(TroopInfo oldTroop, TroopInfo newTroop);
    public delegate void TroopInfoContextChangedDelegate(byte troopIndex);

    public delegate void CharBookChangedDelegate();
    public delegate void CharBagChangedDelegate();
    
    public delegate void PVPDefenceTroopInfoChangedDelegate(); 

    public override void DeSpawn()
	{
		// Mirrors the constructor's subscriptions, including the property handler under the same
		// ID.
		Server.Agent.OnCurrentTroopInfoChanged -= CurrentTroopInfoChanged;
		Server.LobbyView.Agent.OnGetCharBookInfo -= OnGetCharBookInfo;
		CharacterManager.PlayerCharacterRefreshDelegate -= OnGetCharBagChanged;
		Server.Agent.RemovePropertyChangeHandler(10, VipLvChangeHandler);

		base.DeSpawn();
	}

	public override void InitPlayer()
	{
		base.InitPlayer();

		// The leader is selected before the characters are reset and HP is refilled; StopBehavior
		// comes last to drop skill trees and effect states.
		ResetToLeaderChar();//NOTE 如果需要保存当前人物的血量，可以注释掉并且在出场时使用ForceChangeChar切换带过来的人物
		InitChar();
		HP = MaxHP;
		IsDead = false;
		ActorStateManager.ClearAllBuffState();

		StopBehavior();

		IsMotionPlaying = false;
	}

	public void Revive()
	{
		// Same reset as InitPlayer but starts by clearing all states, and it neither calls
		// base.InitPlayer nor touches IsMotionPlaying.
		ActorStateManager.ClearAllStates();
		ResetToLeaderChar();
		InitChar();
		HP = MaxHP;
		IsDead = false;
		ActorStateManager.ClearAllBuffState();

		StopBehavior();
	}

	private void ResetToLeaderChar()
	{
		// Does nothing until a current troop exists.
		if (CurrentTroopInfo != null)
		{
			ulong id = CurrentTroopInfo.FirstChar;
			ForcedChangeChar(id);
		}
	}

	private void InitChar()
	{
		if (CurrentTroopInfo != null)
		{
			foreach (var e in CurrentTroopInfo.CharList)
			{
				// Runs per slot, including empty ones, but Reset is called only for non-zero IDs,
				// which must be loaded.
				InitSkillCD();
				SetCharCDTime(e, 0.0f);
				if (e != 0) PlayerCharacters[e].Reset();
			}
		}
	}

	public bool CheckCharacterIsLeader(ulong characterID)
	{
		// Searches every troop, not only the current one.
		foreach (var item in TroopInfos)
		{
			if (characterID == item.Value.FirstChar)
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckCharacterInTroop(ulong characterID)
	{
		foreach (var item in TroopInfos)
		{
			for (int i = 0; i < item.Value.CharList.Length; i++)
			{
				if (characterID == item.Value.CharList[i])
				{
					return true;
				}
			}
		}
		return false;
	}

	public int GetCharacterInTroopIndex(int troop, ulong characterID)
	{
		TroopInfo troopInfo;
		// troop is truncated to a byte, e.g. 300 becomes 44.
		if (TroopInfos.TryGetValue((byte)troop, out troopInfo))
		{
			for (int i = 0; i < troopInfo.CharList.Length; i++)
			{
				if (characterID == troopInfo.CharList[i])
				{
					return i;
				}
			}
		}
		return -1;
	}
	#region 人物背包 右侧菜单

	public void AddCharIDToBag(ulong charid)
	{
		// A new array is built and assigned so the CharBag setter raises OnCharBagChanged; IDs
		// already present are ignored.
		if (System.Array.IndexOf(GameNetwork.LocalPlayer.CharBag, charid) < 0)
		{
			List<ulong> bagdata = new List<ulong>();
			bagdata.AddRange(this.CharBag);
			bagdata.Add(charid);
			GameNetwork.LocalPlayer.CharBag = bagdata.ToArray();
		}
	}

	public void RemoveCharIDFromBag(ulong charid)
	{
		int charindex = System.Array.IndexOf(CharBag, charid);
		if (charindex >= 0)
		{
			List<ulong> bagdata = new List<ulong>();
			bagdata.AddRange(this.CharBag);
			// List.Remove deletes only the first occurrence.
			bagdata.Remove(charid);
			CharBag = bagdata.ToArray();
		}
    }
    #endregion

	public TeamBonusAttributeData NormalBonusAttribute { get; protected set; }
	public TeamBonusAttributeData StarsBonusAttribute { get; protected set; }
	public TeamBonusAttributeData SpecialBonusAttribute { get; protected set; }

	private void ClearTeamBonus(TroopInfo oldTroopInfo)
	{
		if (oldTroopInfo == null)
		{
			return;
		}
		var len = oldTroopInfo.CharList.Length;
		for (int i = 0; i < len; i++)
		{
			if (oldTroopInfo.CharList[i] == 0)
			{
				continue;
			}
			PlayerCharacter playerChar = null;
			if (PlayerCharacters.TryGetValue(oldTroopInfo.CharList[i], out playerChar))
			{
				// For the active character, the player's own percentages include that character's
				// values. They are subtracted before the bonus is removed and re-added after, so
				// the player shifts by exactly the bonus. E.g. HP 15 dropping to 10 gives -15 then
				// +10, a net -5.
				if (playerChar.CharacterID == CurrentCharacterID)
				{
					HPEnhancedPer -= playerChar.HPEnhancedPer;
					ATKEnhancedPer -= playerChar.ATKEnhancedPer;
					DEFEnhancedPer -= playerChar.DEFEnhancedPer;
					CriDamageEnhancedPer -= playerChar.CriDamageEnhancedPer;
					CriRateEnhancedPer -= playerChar.CriRateEnhancedPer;
				}
				if (NormalBonusAttribute != null)
				{
					playerChar.RemoveTeamBonus(NormalBonusAttribute);
				}
				if (StarsBonusAttribute != null)
				{
					playerChar.RemoveTeamBonus(StarsBonusAttribute);
				}
				if (SpecialBonusAttribute != null)
				{
					playerChar.RemoveTeamBonus(SpecialBonusAttribute);
				}
				if (playerChar.CharacterID == CurrentCharacterID)
				{
					HPEnhancedPer += playerChar.HPEnhancedPer;
					ATKEnhancedPer += playerChar.ATKEnhancedPer;
					DEFEnhancedPer += playerChar.DEFEnhancedPer;
					CriDamageEnhancedPer += playerChar.CriDamageEnhancedPer;
					CriRateEnhancedPer += playerChar.CriRateEnhancedPer;
				}
			}
		}
		// Nulled so the same bonuses are never removed twice.
		NormalBonusAttribute = null;
		StarsBonusAttribute = null;
		SpecialBonusAttribute = null;
	}

	private void AddTeamBonus()
	{
		List<uint> uids = new List<uint>();
		List<uint> abilityTypes = new List<uint>();
		List<byte> stars = new List<byte>();
		// Collects UID, ability type and stars of each non-zero member; any of the three bonus
		// lookups may return null and is then skipped.
		int len = CurrentTroopInfo.CharList.Length;
		for (int i = 0; i < len; i++)
		{
			if(CurrentTroopInfo.CharList[i] == 0)
			{
				continue;
			}
			CharactersAttributeData charData = PlayerCharacters[CurrentTroopInfo.CharList[i]].CharactersAttribute;
			uids.Add(charData.UID);
			abilityTypes.Add((uint)charData.AbilityType);
			stars.Add(charData.Stars);
		}
		NormalBonusAttribute = TeamBonusAttributeData.GetNormalBonusAttribute(abilityTypes);
		StarsBonusAttribute = TeamBonusAttributeData.GetStarsBonusAttribute(stars);
		SpecialBonusAttribute = TeamBonusAttributeData.GetSpecialBonusAttribute(uids);
		for (int i = 0; i < len; i++)
		{
			if (CurrentTroopInfo.CharList[i] == 0)
			{
				continue;
			}
			PlayerCharacter playerChar = PlayerCharacters[CurrentTroopInfo.CharList[i]];
			// Same subtract, apply, re-add pattern as ClearTeamBonus, keeping the player's totals
			// in step with the active character.
			if (playerChar.CharacterID == CurrentCharacterID)
			{
				HPEnhancedPer -= playerChar.HPEnhancedPer;
				ATKEnhancedPer -= playerChar.ATKEnhancedPer;
				DEFEnhancedPer -= playerChar.DEFEnhancedPer;
				CriDamageEnhancedPer -= playerChar.CriDamageEnhancedPer;
				CriRateEnhancedPer -= playerChar.CriRateEnhancedPer;
			}
			if (NormalBonusAttribute != null)
			{
				playerChar.AddTeamBonus(NormalBonusAttribute);
			}
			if (StarsBonusAttribute != null)
			{
				playerChar.AddTeamBonus(StarsBonusAttribute);
			}
			if (SpecialBonusAttribute != null)
			{
				playerChar.AddTeamBonus(SpecialBonusAttribute);
			}
			if (playerChar.CharacterID == CurrentCharacterID)
			{
				HPEnhancedPer += playerChar.HPEnhancedPer;
				ATKEnhancedPer += playerChar.ATKEnhancedPer;
				DEFEnhancedPer += playerChar.DEFEnhancedPer;
				CriDamageEnhancedPer += playerChar.CriDamageEnhancedPer;
				CriRateEnhancedPer += playerChar.CriRateEnhancedPer;
			}
		}
	}

	private void VipLvChangeHandler(byte propID, object value)
	{
		// value arrives as a boxed int; both the level and the VIP option are updated together.
		VIPLv = (int)value;
		VIP.SetVIPLevel((int)value);
		CommonLogger.Debug("VIP LV Changed. LV : " + value + "VIP CanPVPCDReset : " + VIP.CanInfinityAuto.ToString());
	}

	//-------------------------EventFlag--------------------------
	public void SaveEventFlag()
	{
		// Sends the whole flag array, not a single change.
		Server.Agent.ReqSaveEventFlag(_eventFlag);
	}

	/// <summary>
	/// Null until RefreshEventFlag runs; the setters and GetEventFlags need it set first.
	/// </summary>
	private bool[] _eventFlag;

	public void RefreshEventFlag(bool[] eventFlag)
	{
		_eventFlag = eventFlag;
		EventCenter.InvokeEventFlagChangedEvent(ID, _eventFlag);
	}

	public void SetEventFlag(int index, bool value)
	{
		// Every single change is saved to the server at once.
		_eventFlag[index] = value;
		EventCenter.InvokeEventFlagChangedEvent(ID, _eventFlag);
		SaveEventFlag();
	}

	public void ResetEventFlag()
	{
		// Keeps the same length with all flags false.
		_eventFlag = new bool[_eventFlag.Length];
		EventCenter.InvokeEventFlagChangedEvent(ID, _eventFlag);
		SaveEventFlag();
	}

	public bool[] GetEventFlags(int[] indexs)
	{
		// Results follow the order of indexs, e.g. {2, 0} returns flag 2 then flag 0.
		bool[] ret = new bool[indexs.Length];
		for (int i = 0; i < indexs.Length; i++)
		{
			ret[i] = _eventFlag[indexs[i]];
		}
		return ret;
	}
}
