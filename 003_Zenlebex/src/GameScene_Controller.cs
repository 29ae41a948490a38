/*
 * Runs a standard PVE stage scene through the base controller's preload, switch, init and release
 * events. The switch step creates the stage camera, loads the spawn data and applies the camera
 * set. The init step builds the UI, binds and activates each present team member, places each one
 * through the team's per-slot spawn position and adds it to the aggro system. It also hooks the
 * leader's revive and the targeting event and spawns the follower. Release reverses these steps in
 * a different order, despawning the follower first and clearing mobs, aggro and bullets. It frees
 * bundle resources only when the stage has ended.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Protocol;

[Guid("B7E2A14E-E496-46CE-A4D5-FFD237776AE1")]
public class GameScene_Controller : BaseSceneController
{
    public GameScene_Controller()
        : base()
    {
        this.OnFinishPreloadHandle += new OnLoadHandler(this.OnFinishPreload);
        this.OnFinishSwitchHandle += new OnSwitchHandler(this.OnFinishSwitch);
        this.OnFinishInitHandle += new OnInitHandler(this.OnFinishInit);
        this.OnFinishReleaseHandle += new OnReleaseHandler(this.OnFinishRelease);
    }

    private void OnFinishPreload()
    {
        AudioManager.CurrentBGM = StageManager.BGM;
    }

    private void OnFinishSwitch()
    {
        // The stage scene's camera (scenes are data here).
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        // The spawn data is loaded from a path built from the stage's bundle name and XML id.
        SpawnManager.LoadSceneSpawnPoint("TextAssets/SpawnInfo/" + StageManager.AssetBundleName + "/" + StageManager.XmlID);
        // If the team controller object has no camera controller, the camera set is not applied.
        var cameraController = GameNetwork.PVETeam.TeamController.GetComponent<CameraController>();
        if (cameraController != null)
        {
            cameraController.CameraSetNum = StageManager.CameraSet;
        }
    }

    private void OnFinishInit()
    {
        LoadGameUIManager();
        if (GameNetwork.LocalPlayerComponent == null)
        {
            // This is only logged, and init continues.
            CommonLogger.Error("LocalPlayerComponent is not find. This can't be happen.");
        }

        GameNetwork.PVETeam.TeamController.enabled = true;

        // A slot whose client player is null is hidden. Otherwise its component is bound and
        // placed, and it joins aggro.
        for (var i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
                // Dead players are not activated on entry.
                if (!GameNetwork.PVETeam.PlayerComps[i].IsActive &&
                    !GameNetwork.PVETeam.ClientPlayers[i].IsDead)
                {
                    GameNetwork.PVETeam.PlayerComps[i].IsActive = true;
                }
                if (GameNetwork.PVETeam.PlayerComps[i].PVEPlayer != GameNetwork.PVETeam.ClientPlayers[i])
                {
                    GameNetwork.PVETeam.PlayerComps[i].PVEPlayer = GameNetwork.PVETeam.ClientPlayers[i];
                }
				// Placement is passed to the team by slot index i, not to a single shared point.
				GameNetwork.PVETeam.SetSpawnPosition ( i);
                GameNetwork.PVETeam.PlayerComps[i].IsNavMeshAgentEnable = false;

                AggroManager.Instance.AddActorInStage(GameNetwork.PVETeam.PlayerComps[i].PVEPlayer);
            }
            else
            {
                GameNetwork.PVETeam.PlayerComps[i].gameObject.SetActive(false);
            }
        }

        // Only the leader's revive triggers OnPlayerRevive. LeaderIndex must be unchanged at
        // release for the same handler to be removed.
        GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].PVEPlayer.ReviveHandler += OnPlayerRevive;

        UpdateManager.Instance.OnUpdateEvent += AggroManager.Instance.Update;

        AggroManager.OnPlayerSetTarget += this.OnSetPlayerTarget;

        // The follower spawned here is despawned at the start of release.
        StageManager.Instance.SpawnFollower();

        if (StageManager.Event != null)
        {
            EventSystem.AddEventGroup(GameNetwork.LocalPlayer.ID, StageManager.Event);
        }
    }    
    /// <summary>
    /// Any player being targeted turns the whole team onto the attacker. The player argument is
    /// ignored.
    /// </summary>
    private void OnSetPlayerTarget(Actor player, Actor attacker)
    {
        GameNetwork.PVETeam.SetTeamTarget(attacker);
    }

    private void OnFinishRelease()
    {
        InteractionManager.ClearAll();

        // The follower is removed before the team is deactivated.
        StageManager.Instance.DespawnFollower();

        for (var i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++)
        {
            if (GameNetwork.PVETeam.PlayerComps[i].IsActive)
            {
                GameNetwork.PVETeam.PlayerComps[i].IsActive = false;
            }
        }

        GameNetwork.PVETeam.TeamController.enabled = false;

        SpawnManager.RemoveMobList();
        SpawnManager.RemoveDestructibleObjectList();
        AggroManager.Instance.ClearAllAggro();

        UpdateManager.Instance.OnUpdateEvent -= AggroManager.Instance.Update;

        // The same leader index used at init is read again here to remove the revive handler.
        GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].PVEPlayer.ReviveHandler -= OnPlayerRevive;

        BulletManager.ClearBulletList();

        AggroManager.OnPlayerSetTarget -= this.OnSetPlayerTarget;

        // pool clear
        if (StageManager.IsEnded) ResourceManager.ClearResourceStore(ResourceStoreType.UnityBundle);
    }

    protected override void InitPreloadGroupList()
    {
        // The stage's own bundle is preloaded together with the shared effect and in-game groups.
        base.SetPreloadGroupList(new string[] { "GeneralEffect", StageManager.AssetBundleName, "InGame" });
    }

    private void OnClientPlayerCreated(ClientPlayer player)
    {
    }

    private void OnPlayerCharacterCreated(PlayerCharacter playerChar)
    {
    }
    /// <summary>
    /// After the leader revives, each present member is added to the aggro list again.
    /// </summary>
    private void OnPlayerRevive()
    {
        for (var i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
                AggroManager.Instance.AddActorInStage(GameNetwork.PVETeam.PlayerComps[i].PVEPlayer);
            }
        }
    }
    /// <summary>
    /// The UI root is offset to x=100 before the in-game UI component is added.
    /// </summary>
    private void LoadGameUIManager()
    {
        var uiManager = UIManager.Instance.gameObject;
        uiManager.transform.localPosition = new Vector3(100, 0, 0);
        uiManager.AddComponent<InGameUIManager>();
    }
}
