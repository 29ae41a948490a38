/*
 * Keeps one lazily created StageManager that holds the state of the current stage run: the loaded
 * level row, its ordered list of scene keys, the index into that list, the wave counters, the PVP
 * rosters and the world boss damage tallies. The static Enter methods reset that state, fill it
 * from LevelModeAttributeData, look up the current scene's SceneDataAttributeData and ask
 * SceneManager to load the matching controller scene. NextScene and OnLastWave step the index
 * forward until the last key, then report completion to GameNetwork. XmlID, BGM, CameraSet and
 * EndGateName read the current scene row and return null or 0 until an Enter method has set the
 * init flag. Team-death, boss-death and timer hooks are added on entry and removed by the End
 * methods, and BackToLobby clears the state before loading the lobby scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// 管理遊戲場景流程
/// </summary>
public class StageManager
{
	/// <summary>
	/// 場景是否已結束
	/// </summary>
	public static bool IsEnded;

	/// <summary>
	/// Filled lazily by Instance and never cleared in this class, so every static member here works
	/// on this one object.
	/// </summary>
	private static StageManager _instance = null;

	/// <summary>
	/// 場景管理器Instance
	/// </summary>
	public static StageManager Instance
	{
		get
		{
			// The first read of any static member that goes through Instance runs the constructor,
			// which also builds both world boss timers.
			if (_instance == null) {
				_instance = new StageManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// 關卡模式的SceneDataAttributeData
	/// </summary>
	private SceneDataAttributeData _sceneDataAttr;

	/// <summary>
	/// 是否已進行初始化
	/// </summary>
	private bool _isInit;

	// Level
	/// <summary>
	/// 關卡ID
	/// </summary>
	public int LevelID;

	/// <summary>
	/// 要動態載入的檔名
	/// </summary>
	/// <value>The name of the asset bundle.</value>
	public static string AssetBundleName
	{
		get
		{
			// Before an Enter method sets _isInit, the result is null. Mode 2 gives "PVP", mode 3
			// gives "IC" and mode 4 gives "GB". Any other mode prefixes the level type, so mode 1
			// with level type 3 yields "World3".
			if (Instance._isInit) {
				if (Instance._gameMode == 2) {
					return "PVP";
				}
				else if (Instance._gameMode == 3) {
					return "IC";
				}
				else if(Instance._gameMode == 4)
				{         
					return "GB";
				}
				else {
					return "World" + Instance._levelType;
				}
			}
			else {
				return null;
			}
		}
	}

	/// <summary>
	/// 事件系統要觸發的QuestID
	/// </summary>
	public static string Event
	{
		get
		{
			// Unlike the getters below, this checks only the scene row and not _isInit. Reset
			// nulls the row, so the result is still null after Reset.
			if (Instance._sceneDataAttr != null) {
				return Instance._sceneDataAttr.Event;
			}
			return null;
		}
	}

	/// <summary>
	/// 取XmlID
	/// </summary>
	public static string XmlID
	{
		get
		{
			if (Instance._isInit && Instance._sceneDataAttr != null) {
				return Instance._sceneDataAttr.XmlID;
			}
			return null;
		}
	}

	/// <summary>
	/// 取BGM
	/// </summary>
	public static string BGM
	{
		get
		{
			if (Instance._isInit && Instance._sceneDataAttr != null) {
				return Instance._sceneDataAttr.BGM;
			}
			return null;
		}
	}

	/// <summary>
	/// 取鏡頭設定
	/// </summary>
	public static byte CameraSet
	{
		get
		{
			if (Instance._isInit && Instance._sceneDataAttr != null) {
				return Instance._sceneDataAttr.Rotation;
			}
			// A missing row and a row whose Rotation is 0 both give 0 here.
			return 0;
		}
	}

	/// <summary>
	/// 取出口blocker名稱
	/// </summary>
	public static string EndGateName
	{
		get
		{
			if (Instance._isInit && Instance._sceneDataAttr != null) {
				return Instance._sceneDataAttr.EndGate;
			}
			return null;
		}
	}

	/// <summary>
	/// 遊戲模式
	/// </summary>
	private byte _gameMode;

	// Scene
	/// <summary>
	/// 指定關卡模式的場景陣列
	/// </summary>
	private string[] _sceneDatas;

	/// <summary>
	/// 目前的關卡模式的場景Index
	/// </summary>
	private int _currIndex;

	/// <summary>
	/// 是否是最後場景
	/// </summary>
	public static bool IsLastScene
	{
		get
		{
			// Needs an Enter method to have run since the last Reset, because Reset sets
			// _sceneDatas to null.
			return Instance._currIndex == Instance._sceneDatas.Length - 1;
		}
	}

	/// <summary>
	/// Zero-based position of the current wave within the loaded scene's wave list.
	/// SetWaveSceneData and OnLastWave restart it for each scene.
	/// </summary>
	public int CurrentWaveIndex;

	/// <summary>
	/// Running wave number, which keeps counting across scenes. It is shown in the challenge UI and
	/// sent to the server.
	/// </summary>
	public int CurrentWave;

	public static bool IsLastWave
	{
		get
		{
			// The last wave is the final entry of SpawnManager's wave spawn points for the scene
			// that is loaded.
			return Instance.CurrentWaveIndex == SpawnManager.Instance.WaveSpawnPoints.Count - 1;
		}
	}

	/// <summary>
	/// 遊戲項目類型
	/// </summary>
	private int _levelType;

	// Level Completed
	private bool _complete = true;

	/// <summary>
	/// 遊戲是否達成
	/// </summary>
	public static bool Complete
	{
		get
		{
			// Reset clears this flag. NextScene, OnLastWave and OnBossDeath set it through the
			// private setter.
			return Instance._complete;
		}
		private set
		{
			Instance._complete = value;
		}
	}

    // Follower
    public FollowerComponent followeComp;
    /// <summary>
    /// Created or refreshed by SetFellow. EndGame despawns the follower and drops this reference.
    /// </summary>
    public ClientFollower ClientFollower;

    // PVP Player
    public PVPPlayerComponent[] PVPPlayerComps = new PVPPlayerComponent[]{};
	/// <summary>
	/// Rebuilt by SetPVPEnemyPlayer. The two counts start at each roster's size and CheckPVPAlive
	/// lowers them as players fall.
	/// </summary>
	public ClientPVPPlayer[] PVPEnemyPlayers;
	public ClientPVPPlayer[] PVPLocalPlayers;
	public int PVPLocalPlayerCount;
	public int PVPEnemyPlayersCount;

    // World Boss
    public int WorldBossHP;
    /// <summary>
    /// Round ID received from the server and sent back with each damage report in CheckWorldBoss.
    /// </summary>
    public ulong WorldBossRoundID;
    /// <summary>
    /// Sum of the damage values from OnWorldBossHurt since the last report. It is negative while
    /// damage accumulates and is reset to 0 after each report.
    /// </summary>
    public int TotalAtkBossHPOfMinute;
    /// <summary>
    /// Negated running sum over the whole fight, so it is positive, and it is shown in the level
    /// title.
    /// </summary>
    public int TotalAtkBossHPOfGame;
    /// <summary>
    /// Set by EnableWorldBoss and cleared by DisableWorldBoss and by Reset.
    /// </summary>
    public bool WorldBossInited;
    public Timer WorldBossTimer;
    public Timer WorldBossFightingTimer;
    public StageManager()
    {
        // Reciprocal 60-second timer whose callback is CheckWorldBoss. The second timer is a
        // Cumulative timer with a very large limit and no callback. EnterWorldBoss starts both
        // timers and EndWorldBoss resets them.
        WorldBossTimer = new Timer(Timer.TimerType.Reciprocal, 60.0f, (param) => { CheckWorldBoss(param); });
        WorldBossFightingTimer = new Timer(Timer.TimerType.Cumulative, 9999999.0f);
    }

    /// <summary>
    /// 進入關卡
    /// </summary>
    /// <param name="levelID">LevelModeAttributeData的ID</param>
    public static void EnterGame(int levelID)
	{
        // Event reads the old scene row, so its group is removed for the local player before Reset
        // nulls that row.
        if (StageManager.Event != null)
        {
            EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, Event);
        }
        StageManager.IsEnded = false;
		
		// Reset
		Instance.Reset();

		Instance.LevelID = levelID;
		// No existence check is made, so levelID must be a key of LevelModeAttributeData.Data.
		LevelModeAttributeData levelAttr = LevelModeAttributeData.Data[levelID];
		Instance._levelType = levelAttr.LevelType;
		Instance._gameMode = levelAttr.GameMode;
		// Reset zeroed _currIndex, so the lookup below uses the first scene key.
		Instance._sceneDatas = levelAttr.SceneIndexs.ToArray();
        LoadingManager.SetLoadingTexture(levelAttr.LoadingPic);
        
		// Set before the scene row is assigned, so the scene getters work as soon as the row is
		// present.
		Instance._isInit = true;
		
		string sceneName = levelID.ToString();
		// When the key has no scene row, the error is logged and sceneName keeps the level ID
		// text, so level 1001 loads a scene named "1001".
		if (SceneDataAttributeData.Data.ContainsKey(Instance._sceneDatas[Instance._currIndex])) {
			Instance._sceneDataAttr = SceneDataAttributeData.Data[Instance._sceneDatas[Instance._currIndex]];
			sceneName = Instance._sceneDataAttr.SceneID;
		}
		else {
			CommonLogger.Error("[StageManager.EnterGame] level : " + sceneName + " doesn't have " + (Instance._currIndex + 1) + " scenes.");
			Instance._sceneDataAttr = null;
		}
		
		// Reset ran InitPlayer on every team member, so item buffs are turned on again for each
		// member that is present.
		for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++) {
			if (GameNetwork.PVETeam.ClientPlayers[i] != null) {
				GameNetwork.PVETeam.ClientPlayers[i].OnItemBuffActive();
			}
		}
		// Added with +=, so each entry needs a matching EndGame, EndChallenge or EndWorldBoss to
		// remove it, or OnPlayerDeath would run more than once per wipe.
		GameNetwork.PVETeam.TeamAllDeadHandle += Instance.OnPlayerDeath;

        // Follower
        EventCenter.RegisterBossDeathEvent(Instance.OnBossDeath);

		// Normal stages load through the GameScene controller. EndGame later removes the
		// boss-death hook added above.
		SceneManager.ChangeScene("GameScene_Controller", sceneName, "Loading");

        // NFC
        InGameNFCGuardianHandle.EnableNFC(true);
    }

    /// <summary>
    /// 進入無窮挑戰 
    /// </summary>
    /// <param name="levelID">指定關卡ID</param>
    /// <param name="startWave">起始關卡</param>
    public static void EnterChallenge(int levelID, int startWave)
	{
        if (StageManager.Event != null)
        {
            EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, Event);
        }
        StageManager.IsEnded = false;

		// Reset
		Instance.Reset();
		
		Instance.LevelID = levelID;
		LevelModeAttributeData levelAttr = LevelModeAttributeData.Data[levelID];
		Instance._levelType = levelAttr.LevelType;
		Instance._gameMode = levelAttr.GameMode;
		Instance._sceneDatas = levelAttr.SceneIndexs.ToArray();

        // Start wave 0 or 15 restarts at wave 1, and any other value resumes at the next wave, so
        // startWave 7 becomes wave 8. This call sets _currIndex, so it must run before the scene
        // lookup below.
        Instance.SetWaveSceneData((startWave == 15 || startWave == 0) ? 1 : (startWave + 1));
        Instance._isInit = true;
        LoadingManager.SetLoadingTexture(levelAttr.LoadingPic);

		string sceneName = levelID.ToString();
		
		if (SceneDataAttributeData.Data.ContainsKey(Instance._sceneDatas[Instance._currIndex])) {
			Instance._sceneDataAttr = SceneDataAttributeData.Data[Instance._sceneDatas[Instance._currIndex]];
			sceneName = Instance._sceneDataAttr.SceneID;
		}
		else {
			CommonLogger.Error("[StageManager.EnterGame] level : " + sceneName + " doesn't have " + (Instance._currIndex + 1) + " scenes.");
			Instance._sceneDataAttr = null;
		}

		for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++) {
			if (GameNetwork.PVETeam.ClientPlayers[i] != null) {
				GameNetwork.PVETeam.ClientPlayers[i].OnItemBuffActive();
			}
		}
		GameNetwork.PVETeam.TeamAllDeadHandle += Instance.OnPlayerDeath;
		
		SceneManager.ChangeScene("ChallengeScene_Controller", sceneName, "Loading");
	}

    /// <summary>
    /// Takes the boss HP and the round ID from the caller and loads the WorldBoss controller. Both
    /// timers start only after the scene change is requested.
    /// </summary>
    public static void EnterWorldBoss(int levelID, ulong roundID, int BossHP)
    {
        if (StageManager.Event != null)
        {
            EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, Event);
        }
        StageManager.IsEnded = false;

        // Reset
        Instance.Reset();

        Instance.LevelID = levelID;

        LevelModeAttributeData levelAttr = LevelModeAttributeData.Data[levelID];
        Instance._levelType = levelAttr.LevelType;
        Instance._gameMode = levelAttr.GameMode;
        Instance._sceneDatas = levelAttr.SceneIndexs.ToArray();
        Instance.WorldBossHP = BossHP;
        Instance.WorldBossRoundID = roundID;

        Instance._isInit = true;
        LoadingManager.SetLoadingTexture(levelAttr.LoadingPic);

        string sceneName = levelID.ToString();

        if (SceneDataAttributeData.Data.ContainsKey(Instance._sceneDatas[Instance._currIndex]))
        {
            Instance._sceneDataAttr = SceneDataAttributeData.Data[Instance._sceneDatas[Instance._currIndex]];
            sceneName = Instance._sceneDataAttr.SceneID;
        }
        else
        {
            CommonLogger.Error("[StageManager.EnterWorldBoss] level : " + sceneName + " doesn't have " + (Instance._currIndex + 1) + " scenes.");
            Instance._sceneDataAttr = null;
        }

        for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
                GameNetwork.PVETeam.ClientPlayers[i].OnItemBuffActive();
            }
        }
        GameNetwork.PVETeam.TeamAllDeadHandle += Instance.OnPlayerDeath;

        SceneManager.ChangeScene("WorldBossScene_Controller", sceneName, "Loading");
       
        // Init Timer
        Instance.WorldBossTimer.StartTimer();
        Instance.WorldBossFightingTimer.StartTimer();
      
    }

    /// <summary>
    /// 進入PVP
    /// </summary>
    /// <param name="levelID">LevelModeAttributeData的ID</param>
    public static void EnterPVP(int levelID)
	{
		// Unlike the other entries, this neither removes the old Event group nor adds a team-death
		// hook. CheckPVPAlive and OnPVPTimeOut end the match instead.
		StageManager.IsEnded = false;
		
		// Reset
		Instance.Reset();

		Instance.LevelID = levelID;

		LevelModeAttributeData levelAttr = LevelModeAttributeData.Data[levelID];
		Instance._gameMode = levelAttr.GameMode;
		Instance._levelType = levelAttr.LevelType;
		Instance._sceneDatas = levelAttr.SceneIndexs.ToArray();
		Instance._isInit = true;
        LoadingManager.SetLoadingTexture(levelAttr.LoadingPic);

		string sceneName = levelID.ToString();
		
		if (SceneDataAttributeData.Data.ContainsKey(Instance._sceneDatas[Instance._currIndex])) {
			Instance._sceneDataAttr = SceneDataAttributeData.Data[Instance._sceneDatas[Instance._currIndex]];
			sceneName = Instance._sceneDataAttr.SceneID;
		}
		else {
			CommonLogger.Error("[StageManager.EnterPVP] level : " + sceneName + " doesn't have " + (Instance._currIndex + 1) + " scenes.");
			Instance._sceneDataAttr = null;
		}
		
		SceneManager.ChangeScene("PVPGameScene_Controller", sceneName, "Loading");
	}

    /// <summary>
    /// 移動到下一個場景
    /// </summary>
    public static void NextScene()
	{
		// With three scene keys, index 2 is the last one. Reaching it marks the stage complete and
		// ends it through GameNetwork instead of loading another scene.
		if (Instance._currIndex == Instance._sceneDatas.Length - 1) {
            Complete = true;
            GameNetwork.EndGame();
		}
		else {
			Instance._currIndex++;
			string sceneName = Instance.LevelID.ToString();
			
			if (SceneDataAttributeData.Data.ContainsKey(Instance._sceneDatas[Instance._currIndex])) {
				// The old group is removed only when the next key has a row. Event still reads the
				// old row here, so this must come before the reassignment.
				if (StageManager.Event != null)
				{
					EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, Event);
				}
				
				Instance._sceneDataAttr = SceneDataAttributeData.Data[Instance._sceneDatas[Instance._currIndex]];
				sceneName = Instance._sceneDataAttr.SceneID;
			}
			else {
				// The row is nulled, so the scene getters return null or 0 and the scene name
				// falls back to the level ID.
				CommonLogger.Error("[StageManager.EnterGame] level : " + sceneName + " doesn't have " + (Instance._currIndex + 1) + " scenes.");
				Instance._sceneDataAttr = null;
			}
			
			SceneManager.ChangeScene("GameScene_Controller", sceneName, "Loading");
		}
	}

	public static void NextWave() 
	{
        // The finished wave is reported and pending spawns are cleared on every call. On the last
        // wave, nothing else happens.
        Server.Agent.ReqEndWaveInfChl(Instance.CurrentWave);
        SpawnManager.ClearWaitForSpawnList();
        if (!IsLastWave)
        {
            // Both counters advance together, so index 2 at wave 8 becomes index 3 at wave 9. The
            // preview UI, the title and the spawns then use the new values.
            Instance.CurrentWaveIndex++;
            Instance.CurrentWave++;
            InfiniteChallengePreviewHandle.Instance.OpenInfiniteChallengePreviewUI(Instance.CurrentWave);
            InGameTopRightHandle.Instance.SetICLevelTitle(Instance.CurrentWave.ToString());
            SpawnManager.SpawnWaveMobs(Instance.CurrentWaveIndex);
        }
	} 

	public static void OnLastWave()
	{
		// Uses the same end-of-list test as NextScene, but finishes through EndChallenge with the
		// current wave number.
		if (Instance._currIndex == Instance._sceneDatas.Length - 1) {
			Complete = true;
            GameNetwork.EndChallenge(Instance.CurrentWave);
		}
		else {
			Instance._currIndex++;
			// The wave number carries into the next scene, while CurrentWaveIndex goes back to 0
			// below to start that scene's wave list.
			Instance.CurrentWave++;
			string sceneName = Instance.LevelID.ToString();
			
			if (SceneDataAttributeData.Data.ContainsKey(Instance._sceneDatas[Instance._currIndex])) {
				if (StageManager.Event != null)
				{
					EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, Event);
				}
				
				Instance._sceneDataAttr = SceneDataAttributeData.Data[Instance._sceneDatas[Instance._currIndex]];
				sceneName = Instance._sceneDataAttr.SceneID;
			}
			else {
				CommonLogger.Error("[StageManager.EnterGame] level : " + sceneName + " doesn't have " + (Instance._currIndex + 1) + " scenes.");
				Instance._sceneDataAttr = null;
			}
			
            Instance.CurrentWaveIndex = 0;
			SceneManager.ChangeScene("ChallengeScene_Controller", sceneName, "Loading");
		}
	}

    /// <summary>
    /// 結束PVP
    /// </summary>
    public static void EndPVP()
	{
		// With both counts at 0, CheckPVPAlive skips its body, so a late defeat cannot end the
		// match again.
		Instance.PVPLocalPlayerCount = 0;
		Instance.PVPEnemyPlayersCount = 0;
		
		for (int i = 0; i < Instance.PVPPlayerComps.Length; i++)
		{
			// PVPPlayerComps starts as an empty array, so this loop does nothing until components
			// are assigned.
			Instance.PVPPlayerComps[i].PVPPlayer.RemoveAIBuff();
		}

        GameNetwork.BackToLobby();
	}

    /// <summary>
    /// 結束關卡
    /// </summary>
    public static void EndGame()
	{
	    // DespawnFollower reads ClientFollower, so the follower is despawned before the reference
	    // is dropped.
	    InGameNFCGuardianHandle.EnableNFC(false);
        if (Instance.ClientFollower != null)
        {
            Instance.DespawnFollower();
            Instance.ClientFollower = null;
        }
        
		// Removes the two hooks that EnterGame added.
		GameNetwork.PVETeam.TeamAllDeadHandle -= Instance.OnPlayerDeath;
        EventCenter.DeregisterBossDeathEvent(Instance.OnBossDeath);
	}

	/// <summary>
	/// 結束遊戲挑戰
	/// </summary>
	public static void EndChallenge()
	{
        // Only the team-death hook is removed here, since EnterChallenge adds no boss-death hook.
        GameNetwork.PVETeam.TeamAllDeadHandle -= Instance.OnPlayerDeath;
        SpawnManager.ClearWaitForSpawnList();
	}

	/// <summary>
	/// 結束世界Boss
	/// </summary>
	public static void EndWorldBoss()
	{
        // Freezes the team and the boss, then resets both timers so the 60-second damage report
        // stops.
        Instance.DisableWorldBoss();
        GameNetwork.PVETeam.TeamAllDeadHandle -= Instance.OnPlayerDeath;
        Instance.WorldBossFightingTimer.ResetTimer();
        Instance.WorldBossTimer.ResetTimer();
	}

	/// <summary>
	/// 回到大廳後的處理
	/// </summary>
	public static void BackToLobby()
	{
        // Runs before Reset, while the scene row and _gameMode still describe the stage being
        // left. In mode 1, the "EndGameAction" event added by OnBossDeath is also removed.
        if (StageManager.Event != null)
        {
            EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, Event);
        }
        if (Instance._gameMode == 1)
        {
            EventSystem.RemoveEvent(GameNetwork.LocalPlayer.ID, "EndGameAction");
        }

		// Reset
		Instance.Reset();

		// These steps run after Reset, whose InitPlayer calls come first.
		GameNetwork.LocalPlayer.ClearItemBuffs();
		GameNetwork.LocalPlayer.EnableAutoSkill = false;
		for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++) {
			if (GameNetwork.PVETeam.ClientPlayers[i] == null) {
				continue;
			}
			GameNetwork.PVETeam.ClientPlayers[i].ClearItemBuffs();
		}
		GameNetwork.PVETeam.EnableAutoSkill = false;

		// Only this method sets IsEnded to true, and each Enter method sets it back to false.
		StageManager.IsEnded = true;
		SceneManager.ChangeScene("LobbyScene_Controller", "Lobby", "Loading");
	}
	
	/// <summary>
	/// 重設所有狀態
	/// </summary>
	private void Reset()
	{
		// _gameMode, the follower, the PVP rosters and the timers are left as they are.
		Instance._isInit = false;
		Instance._complete = false;
        Instance.WorldBossInited = false;
		
		Instance.LevelID = 0;
		Instance._levelType = 0;
		Instance._sceneDatas = null;
		Instance._currIndex = 0;
		Instance.CurrentWaveIndex = 0;
        Instance.CurrentWave = 0;

        Instance._sceneDataAttr = null;

        Instance.WorldBossHP = 0;
        Instance.WorldBossRoundID = 0;
        TotalAtkBossHPOfMinute = 0;
        TotalAtkBossHPOfGame = 0;

        // The loop length comes from PlayerComps, but the same index is used on ClientPlayers, so
        // ClientPlayers must be at least as long.
        GameNetwork.LocalPlayer.StagePoint = 0;
		GameNetwork.LocalPlayer.InitPlayer();
		for (int i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++) {
			if (GameNetwork.PVETeam.ClientPlayers[i] != null) {
				GameNetwork.PVETeam.ClientPlayers[i].InitPlayer();
			}
			GameNetwork.PVETeam.PlayerComps[i].Reset();
		}
	}
	#region Follower

    /// <summary>
    /// Boss-death handler added in EnterGame. It marks the stage complete, freezes movement and
    /// every active player, destroys all mobs and hides the camera UI roots. It then plays the
    /// victory motion at half speed while the "EndGameAction" event runs.
    /// </summary>
    private void OnBossDeath(uint mobID, uint attacker)
    {
        StageManager.Complete = true;

        MovementController.FreezeMovement = true;
        for (int i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++)
        {
            if (GameNetwork.PVETeam.PlayerComps[i].IsActive)
            {
                GameNetwork.PVETeam.PlayerComps[i].FreezeUpdate = true;
            }
        }
        SpawnManager.DestoryAllMobs();
		
		// GamePlay Camera UI Hide
       
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraDesignerUIRootBottomLeft, false);
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraDesignerUIRootBottomRight, false);
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraDesignerUIRootTopLeft, false);
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraDesignerUIRootTopRight, false);
		
		
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraProgrammerUIRootCenter, false);

        // The completion callback is added before the event is added below, so the callback is in
        // place when that event finishes.
        EventCenter.RegisterEventCompleteEvent("EndGameAction", OnEndGameActionEnd);
        // OnEndGameActionEnd sets the time scale back to 1.
        Time.timeScale = 0.5f;		

		for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++)
		{
			if(GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
				GameNetwork.PVETeam.ClientPlayers[i].PlayMotion(MotionIDType.VICTORY);
            }
		}
        
        EventSystem.AddEvent(GameNetwork.LocalPlayer.ID, "EndGameAction");

        AudioManager.CurrentBGM = "BGM/Login";
        // Disable NFC in login
        InGameNFCGuardianHandle.EnableNFC(false);
        if (Instance.ClientFollower != null)
        {
            Instance.ClientFollower.PlayMotion(MotionIDType.VICTORY);
        }
    }

    /// <summary>
    /// Puts the players back in the wait motion and restores normal time, then removes itself. It
    /// shows the clear message, and GameNetwork.EndGame runs when that text handler reports its
    /// end.
    /// </summary>
    private void OnEndGameActionEnd(string levelName)
    {
		for (int i = 0; i < GameNetwork.PVETeam.ClientPlayers.Length; i++)
		{
			if(GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
				GameNetwork.PVETeam.ClientPlayers[i].PlayMotion(MotionIDType.WAIT);
            }
		}
        Time.timeScale = 1f;
        EventCenter.DeregisterEventCompleteEvent("EndGameAction", OnEndGameActionEnd);

        // Open Clear UI
        InGameTextInfoHandle textHandle = InGameTextInfoHandle.Create();
        textHandle.SetText(UIUtil.GetUILocalizeMsg((uint)GameStringLocalizeID.G_SCORE_MSSION_CHC));
        textHandle.EndInfoHandler += GameNetwork.EndGame;
    }
    
    /// <summary>
    /// The follower object is created only once. Later calls replace only its CharInfo, so
    /// references held elsewhere stay valid.
    /// </summary>
    public void SetFellow(CharInfoData charInfo)
    {
        if (Instance.ClientFollower == null)
        {
            Instance.ClientFollower = new ClientFollower(new PlayerCharacter(charInfo));
           
        }
        else
        {
            Instance.ClientFollower.CharInfo = new PlayerCharacter(charInfo);
       
        }

    }
    #endregion

	#region PVP Methods

	/// <summary>
	/// Rebuilds both rosters. Local entries need a non-null character with CharacterID &gt; 0, and
	/// enemy entries need CharID &gt; 0. Each array grows by one slot per kept entry, so four local
	/// slots with one empty give three players and PVPLocalPlayerCount 3.
	/// </summary>
	public void SetPVPEnemyPlayer(PlayerCharacter[] playerChars, CharInfoData[] enemyCharInfos)
	{
		PVPLocalPlayerCount = 0;
		PVPEnemyPlayersCount = 0;
		
		Instance.PVPLocalPlayers = new ClientPVPPlayer[0];
		Instance.PVPEnemyPlayers = new ClientPVPPlayer[0];
		
		for(int i = 0; i < playerChars.Length; i++)
		{
			if (playerChars[i] != null && playerChars[i].CharacterID > 0)
			{
				PVPLocalPlayerCount++;
				
				Array.Resize(ref Instance.PVPLocalPlayers, Instance.PVPLocalPlayers.Length + 1);
				Instance.PVPLocalPlayers[Instance.PVPLocalPlayers.Length - 1] = new ClientPVPPlayer();
				// PVPLocalPlayerCount grows together with the array, so index count - 1 is the
				// slot just added.
				PVPLocalPlayers[PVPLocalPlayerCount - 1].Init(playerChars[i], playerChars[i].AIType);
				PVPLocalPlayers[PVPLocalPlayerCount - 1].InitBehavior();
			}
		}
		
		for(int i = 0; i < enemyCharInfos.Length; i++)
		{
			if (enemyCharInfos[i].CharID > 0)
            {
				PVPEnemyPlayersCount++;
				
				Array.Resize(ref Instance.PVPEnemyPlayers, Instance.PVPEnemyPlayers.Length + 1);
				Instance.PVPEnemyPlayers[Instance.PVPEnemyPlayers.Length - 1] = new ClientPVPPlayer();
				// The enemy's AI type comes from its CharInfoData, cast to AITypeEnum.
				PVPEnemyPlayers[Instance.PVPEnemyPlayers.Length - 1].Init(new PlayerCharacter(enemyCharInfos[i]), (AITypeEnum)enemyCharInfos[i].AIType);
				PVPEnemyPlayers[Instance.PVPEnemyPlayers.Length - 1].InitBehavior();
            }
		}

		AddPVPTeamBonus(Instance.PVPLocalPlayers);
		AddPVPTeamBonus(Instance.PVPEnemyPlayers);
	}


	/// <summary>
	/// Called for a fallen player to lower that side's count. When either side reaches 0, a local
	/// count of 0 is checked first, so if both sides are out the local side loses. Example: local 1
	/// and enemy 2, then the local player falls, which gives EndPVP(false).
	/// </summary>
	public void CheckPVPAlive(ClientPVPPlayer player)
	{
		if (PVPEnemyPlayersCount > 0 || PVPLocalPlayerCount > 0)
		{
			if (Array.Exists(PVPLocalPlayers, element => element == player))
			{
				PVPLocalPlayerCount--;
			}
			else if (Array.Exists(PVPEnemyPlayers, element => element == player))
			{
				PVPEnemyPlayersCount--;
			}
			
			if (PVPEnemyPlayersCount <= 0 || PVPLocalPlayerCount <= 0)
			{
				if (PVPLocalPlayerCount <= 0)
				{
                    GameNetwork.EndPVP(false);
				}
				else if(PVPEnemyPlayersCount <= 0)
				{
                    GameNetwork.EndPVP(true);
				}
			}
		}
	}

	
	/// <summary>
	/// Collects each player's UID, ability type and stars, then asks for three team bonuses: by
	/// abilities, by stars and by UIDs. Each bonus that is not null is added to every player's
	/// CharInfo.
	/// </summary>
	private void AddPVPTeamBonus(ClientPVPPlayer[] players)
	{
		List<uint> uids = new List<uint>();
		List<uint> abilitys = new List<uint>();
		List<byte> stars = new List<byte>();
		int playerCont = players.Length;
		
		for (int i = 0; i < playerCont; i++)
		{
			CharactersAttributeData characterAttribute = players[i].CharacterAttribute ;
			
			uids.Add(characterAttribute.UID);
			abilitys.Add((uint)characterAttribute.AbilityType);
			stars.Add(characterAttribute.Stars);
		}
		
		TeamBonusAttributeData normalBonus = TeamBonusAttributeData.GetNormalBonusAttribute(abilitys);
		TeamBonusAttributeData startBonus = TeamBonusAttributeData.GetStarsBonusAttribute(stars);
		TeamBonusAttributeData specialBonus = TeamBonusAttributeData.GetSpecialBonusAttribute(uids);
		
		for (int i = 0; i < playerCont; i++)
		{
			PlayerCharacter chara = players[i].CharInfo;
			if (normalBonus != null)
			{
				chara.AddTeamBonus(normalBonus);
			}
			if (startBonus != null)
			{
				chara.AddTeamBonus(startBonus);
			}
			if (specialBonus != null)
			{
				chara.AddTeamBonus(specialBonus);
			}
		}
	}
	
	/// <summary>
	/// EnablePVPPlayerAI and DisablePVPPlayerAI only flip FreezeUpdate on each component in
	/// PVPPlayerComps.
	/// </summary>
	public void EnablePVPPlayerAI()
	{
		for (int i = 0; i < PVPPlayerComps.Length; i++)
		{
			PVPPlayerComps[i].FreezeUpdate = false;
		}
	}
	
	public void DisablePVPPlayerAI()
	{
		for (int i = 0; i < PVPPlayerComps.Length; i++)
		{
			PVPPlayerComps[i].FreezeUpdate = true;
		}
	}
	#endregion

    #region WorldBoss Methods

    /// <summary>
    /// The boss must already be spawned, since the mob returned by GetMob is used directly.
    /// DisableWorldBoss reverses every step.
    /// </summary>
    public void EnableWorldBoss()
    {
        GameNetwork.PVETeam.TeamController.FreezeTeamUpdate = false;
        SpawnManager.GetMob(SpawnManager.Instance.Boss.ID).FreezeUpdate = false;
        WorldBossInited = true;
    }

    public void DisableWorldBoss()
    {
        GameNetwork.PVETeam.TeamController.FreezeTeamUpdate = true;
        SpawnManager.GetMob(SpawnManager.Instance.Boss.ID).FreezeUpdate = true;
        WorldBossInited = false;
    }

   
    /// <summary>
    /// The winner is decided by the mean HP ratio of each side. Local 0.5 and 1.0 give a mean of
    /// 0.75, which beats an enemy mean of 0.6. The test is strict, so a tie goes to the enemy.
    /// </summary>
    public void OnPVPTimeOut(object[] param)
    {
        float LocalPlayerHpPercent = 0;
        for (int i = 0; i < PVPLocalPlayers.Length; i++) {
            float HpPercent = ((float)PVPLocalPlayers[i].HP/(float)PVPLocalPlayers[i].MaxHP);
			LocalPlayerHpPercent += HpPercent;    
		}
        LocalPlayerHpPercent /= PVPLocalPlayers.Length;
    
        float EnemyPlayersHpPercent = 0;
        for (int i = 0; i < PVPEnemyPlayers.Length; i++) {
            float HpPercent = ((float)PVPEnemyPlayers[i].HP / (float)PVPEnemyPlayers[i].MaxHP);
            EnemyPlayersHpPercent += HpPercent;
        }
        EnemyPlayersHpPercent /= PVPEnemyPlayers.Length;

        bool localWin = (LocalPlayerHpPercent > EnemyPlayersHpPercent);
        GameNetwork.EndPVP(localWin);
    }
    #endregion



    /// <summary>
    /// Splits waves into blocks of five: waves 1–5 use scene 0, waves 6–10 use scene 1, and later
    /// waves use scene 2. Wave 8 gives 8 / 5 = 1.6, so scene 1, and in-scene index 8 - 6 = 2. Wave
    /// 13 gives scene 2 and index 2.
    /// </summary>
    void SetWaveSceneData(int wave)
    {
        if (wave / 5.0f <= 1.0f)
        {
            _currIndex = 0;
        }
        else if (wave / 5.0f > 1.0f && wave / 5.0f <= 2.0f)
        {
            _currIndex = 1;
        }
        else 
        {
            _currIndex = 2;
        }

        if (wave > 10)
        {
            CurrentWaveIndex = wave - 11;
        }
        else if (wave > 5)
        {
            CurrentWaveIndex = wave - (5 + 1);
        }
        else 
        {
            CurrentWaveIndex = wave - 1;
        }
        Instance.CurrentWave = wave;
    }

    /// <summary>
    /// Team-death handler added by the Enter methods that start PVE-team stages. In a challenge,
    /// the wave is lowered by one before it is reported, so a wipe on wave 9 ends the challenge
    /// with 8. A world boss wipe ends that mode.
    /// </summary>
    public void OnPlayerDeath()
    {
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.Challenge)
        {
            Instance.CurrentWave--; 
            GameNetwork.EndChallenge(Instance.CurrentWave);
        }
        else if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
        {
            GameNetwork.EndWorldBoss();
        }
        // Only other will triggered this event.
        else if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE)
        {
            if (Instance.followeComp != null && Instance.followeComp.Follower.HP > 0)
            {
                // The full MaxHP is passed as a negative amount, for example -500 for a 500 HP
                // follower, and OnDeath is then called directly.
                Instance.followeComp.Follower.OnHurt(Instance.followeComp.Follower.MaxHP * (-1), null, true);
                Instance.followeComp.Follower.OnDeath(Instance.followeComp.Follower, null);
            }
            // The fallen team is offered a revival (its handle ends the stage when declined).
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEResurrection, true);
        }
    }

    /// <summary>
    /// Timer callback that acts only in WorldBoss status. Each call replaces the response callback,
    /// sends this minute's damage and zeroes the tally without waiting for the reply.
    /// </summary>
    public void CheckWorldBoss(object[] param)
    {
        if (GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.WordBoss)
        {
            Server.Agent.OnResSetWBRating = (ulong rid,bool success, string serrMsg, bool beFinished, int curBossHP, int realDamage, bool lastHit)=>
            {
                CommonLogger.Debug(string.Format("[OnResSetWBRating] RoundID:{0} Boss current HP:{1}", rid, curBossHP));

                if (!beFinished)
                {
                    // While the boss lives, the timer is reset and started again for the next
                    // 60-second report.
                    WorldBossTimer.ResetTimer();
                    WorldBossTimer.StartTimer();
                }
                else 
                {
                    CommonLogger.Debug("Boss is dead!!");
                    WorldBossTipsHandle.Instance.OpenWorldBossTipsUI(WorldBossTipsHandle.Mode.BossDead);
                    // Only the client that landed the last hit sends the marquee, which carries
                    // the player name and the boss name.
                    if (lastHit) {
                        MobsAttributeData mobAttr = null;
                        mobAttr = MobsAttributeData.GetMobsAttribute(WorldBossManager.CurrentWBInfoData.BossTypeID);

                        if (mobAttr != null)
                        {
                            string[] args = new string[] { GameNetwork.LocalPlayer.Name, mobAttr.Name };
                            GameNetwork.SendMarqueeToServer(MarqueeTypes.WorldBossBeat, args);
                        }
                    }
                }
            };

            CommonLogger.Debug("Server.Agent.ReqSetWBRating");
            // The minute's total is negative (HP lost), and the server takes the damage as a positive amount.
            Server.Agent.ReqSetWBRating(WorldBossRoundID, TotalAtkBossHPOfMinute * (-1));
            // Hits that arrive while the request is pending count toward the next report.
            TotalAtkBossHPOfMinute = 0;
        }
    }

    /// <summary>
    /// hurtHP is negative for damage. Hits of -120 and -80 lower WorldBossHP by 200, bring the
    /// minute total to -200 and raise the game total shown in the title by 200.
    /// </summary>
    public void OnWorldBossHurt(int hurtHP, string hitEffect, bool critical)
    {
        WorldBossHP += hurtHP;
        TotalAtkBossHPOfMinute += hurtHP;
        TotalAtkBossHPOfGame += hurtHP * (-1);
        InGameTopRightHandle.Instance.SetLevelTitle(UIUtil.GetUILocalizeMsg((uint)GameStringLocalizeID.WORLD_BOSS_ROUND) + ": " + TotalAtkBossHPOfGame.ToString());
    }

    /// <summary>
    /// Only opens the boss-dead tips UI.
    /// </summary>
    public void OnWorldBossDeath(Actor source, Actor target)
    {
           WorldBossTipsHandle.Instance.OpenWorldBossTipsUI(WorldBossTipsHandle.Mode.BossDead);

    }

	// Spawn
	public void SpawnFollower()
	{
        // Spawns at the friend start point, facing the direction of that point's rotation vector.
        SpawnFollowerAtPosition(SpawnManager.Instance.FriendStartPoint.Position, Quaternion.LookRotation(SpawnManager.Instance.FriendStartPoint.Rotation));
	}

    public void SpawnFollowerAtPosition(Vector3 pos, Quaternion quaternion)
    {
        if (ClientFollower != null && !ClientFollower.IsDead)
        {
            // Only a follower that exists and is alive is spawned, taken from the BATTLE pool. The
            // spawned component receives the shared ClientFollower and is added to the aggro list.
            GameObject followerPrefab = ResourceManager.Spawn(PoolType.BATTLE, "Prefabs/Characters/FollowerController",null, pos, quaternion);
            followeComp = followerPrefab.GetComponent<FollowerComponent>(); 
            followeComp.Follower = ClientFollower;
            followeComp.Follower.Position = pos;
            AggroManager.Instance.AddActorInStage(followeComp.Follower);
        }
    }

    public void DespawnFollower()
    {
        // Removes the follower from the aggro list and returns it to the pool only when both
        // followeComp and a live ClientFollower exist. followeComp itself is not cleared here.
        if (followeComp != null)
        {
            if (ClientFollower != null && !ClientFollower.IsDead)
            {
                AggroManager.Instance.RemoveActorInStage(followeComp.Follower);
                ResourceManager.Despawn(PoolType.BATTLE, followeComp.GameObject);
            }
        }
    }
}
