/*
 * Drives the world boss stage through the scene lifecycle phases of BaseSceneController. The
 * constructor subscribes four handlers. Preload sets the music. Switch loads the spawn points and
 * the camera set. Init places the team at the start point and subscribes the revive, aggro update
 * and target hooks. Release removes those hooks and clears mobs, aggro and bullets. Every hook
 * added in OnFinishInit has a matching removal in OnFinishRelease, so a change to one side must be
 * made on the other as well.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using UnityEngine;

public class WorldBossScene_Controller : BaseSceneController {
	public WorldBossScene_Controller() {
		OnFinishPreloadHandle += new OnLoadHandler(OnFinishPreload);
		OnFinishSwitchHandle += new OnSwitchHandler(OnFinishSwitch);
		OnFinishInitHandle += new OnInitHandler(OnFinishInit);
		OnFinishReleaseHandle += new OnReleaseHandler(OnFinishRelease);
	}

	private void OnFinishPreload() {
		AudioManager.CurrentBGM = StageManager.BGM;
	}

	private void OnFinishSwitch() {
		CommonLogger.Debug("TextAssets/SpawnInfo/" + StageManager.AssetBundleName + "/" + StageManager.XmlID);
		// The spawn file path is "TextAssets/SpawnInfo/" followed by the asset bundle name, a
		// slash and XmlID. The debug line above logs the same path.
		SpawnManager.LoadSceneSpawnPoint("TextAssets/SpawnInfo/" + StageManager.AssetBundleName + "/" + StageManager.XmlID);

		CameraController cameraController = GameNetwork.PVETeam.TeamController.GetComponent<CameraController>();
		if (cameraController != null) {
			cameraController.CameraSetNum = StageManager.CameraSet;
		}
	}

	private void OnFinishInit() {
		LoadGameUIManager();
		if (GameNetwork.LocalPlayerComponent == null) {
			CommonLogger.Error("LocalPlayerComponent is not find. This can't be happen.");
		}

		GameNetwork.PVETeam.TeamController.enabled = true;
		for (int idx = 0; idx < GameNetwork.PVETeam.PlayerComps.Length; ++idx) {
			// A slot with no ClientPlayer has its player component hidden. A slot that has one is
			// activated only if that player is not dead.
			if (GameNetwork.PVETeam.ClientPlayers[idx] != null) {
				if (GameNetwork.PVETeam.PlayerComps[idx].IsActive == false && GameNetwork.PVETeam.ClientPlayers[idx].IsDead == false) {
					GameNetwork.PVETeam.PlayerComps[idx].IsActive = true;
				}
				if (GameNetwork.PVETeam.PlayerComps[idx].PVEPlayer != GameNetwork.PVETeam.ClientPlayers[idx]) {
					GameNetwork.PVETeam.PlayerComps[idx].PVEPlayer = GameNetwork.PVETeam.ClientPlayers[idx];
				}

				// Every present player is put at the same start point, and its nav mesh agent is
				// switched off.
				GameNetwork.PVETeam.PlayerComps[idx].transform.position = SpawnManager.Instance.StartPoint.Position;
				GameNetwork.PVETeam.PlayerComps[idx].transform.rotation = Quaternion.Euler((SpawnManager.Instance.StartPoint.Rotation));
				GameNetwork.PVETeam.ClientPlayers[idx].Position = SpawnManager.Instance.StartPoint.Position;
				GameNetwork.PVETeam.PlayerComps[idx].IsNavMeshAgentEnable = false;

				AggroManager.Instance.AddActorInStage(GameNetwork.PVETeam.PlayerComps[idx].PVEPlayer);
			} else {
				GameNetwork.PVETeam.PlayerComps[idx].gameObject.SetActive(false);
			}
		}

		// The revive hook is attached only to the leader's player. Release detaches it through
		// LeaderIndex, so LeaderIndex must not change between init and release.
		GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].PVEPlayer.ReviveHandler += OnPlayerRevive;
		UpdateManager.Instance.OnUpdateEvent += AggroManager.Instance.Update;
		AggroManager.OnPlayerSetTarget += OnSetPlayerTarget;

		bool[] arriveResult;
		// The team is moved one unit forward from the start point. The arrival results are not
		// read.
		GameNetwork.PVETeam.TeamController.TeamMove(SpawnManager.Instance.StartPoint.Position + Vector3.forward, 0, out arriveResult);

		StageManager.Instance.DisableWorldBoss();
		if (StageManager.Event != null) {
			EventSystem.AddEventGroup(GameNetwork.LocalPlayer.ID, StageManager.Event);
		}
	}

	void OnPlayerRevive() {
		for (int idx = 0; idx < GameNetwork.PVETeam.PlayerComps.Length; ++idx) {
			// Each present player is added to the aggro list again after the leader revives.
			if (GameNetwork.PVETeam.ClientPlayers[idx] != null) {
				AggroManager.Instance.AddActorInStage(GameNetwork.PVETeam.PlayerComps[idx].PVEPlayer);
			}
		}
	}

	void OnSetPlayerTarget(Actor player, Actor attacker) {
		GameNetwork.PVETeam.SetTeamTarget(attacker);
	}

	private void OnFinishRelease() {
		InteractionManager.ClearAll();

		for (int idx = 0; idx < GameNetwork.PVETeam.PlayerComps.Length; ++idx) {
			// Deactivates every active player component, including the slots hidden during init.
			if (GameNetwork.PVETeam.PlayerComps[idx].IsActive) {
				GameNetwork.PVETeam.PlayerComps[idx].IsActive = false;
			}
		}

		GameNetwork.PVETeam.TeamController.enabled = false;
		GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].PVEPlayer.ReviveHandler -= OnPlayerRevive;
		AggroManager.OnPlayerSetTarget -= OnSetPlayerTarget;

		SpawnManager.RemoveMobList();
		SpawnManager.RemoveDestructibleObjectList();
		AggroManager.Instance.ClearAllAggro();
		UpdateManager.Instance.OnUpdateEvent -= AggroManager.Instance.Update;
		BulletManager.ClearBulletList();

		// Temporary resources are cleared only when the stage has ended.
		if (StageManager.IsEnded) {
			ResourceManager.ClearResourceStore(ResourceStoreType.Temporary);
		}
	}

	protected override void InitPreloadGroupList() {
		// Loads the general effects, the stage's own bundle and the in-game group before the
		// scene.
		SetPreloadGroupList(new string[] { "GeneralEffect", StageManager.AssetBundleName, "InGame" });
	}

	void OnClientPlayerCreated(ClientPlayer player){

	}
	void OnPlayerCharacterCreated(PlayerCharacter playerChar){

	}

	void LoadGameUIManager(){
		GameObject go = UIManager.Instance.gameObject;
		// Moves the shared UI manager object and adds InGameUIManager to it.
		go.transform.localPosition = new Vector3(100,0,0);
		go.AddComponent<InGameUIManager>();

		//ui manager 붙인 후 실행해야 하는 오브젝트
		WorldBossTipsHandle.Instance.OpenWorldBossTipsUI(WorldBossTipsHandle.Mode.Ready);
	}
}
