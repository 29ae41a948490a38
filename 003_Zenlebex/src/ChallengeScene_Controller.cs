/*
 * Sets up and tears down an infinite-challenge PVE stage through the base controller's lifecycle
 * events, which the constructor subscribes to. The preload step picks the stage music and the
 * switch step loads the stage's spawn data and camera set. The init step builds the UI, places
 * each present team member at one shared start point, adds them to the aggro system, hooks the
 * revive and targeting events and walks the team one unit forward. Release removes those hooks and
 * clears mobs, aggro and bullets, and clears the bundle resources only once the stage has ended.
 * Init reads SpawnManager.Instance.StartPoint, so the spawn data must already be loaded when it
 * runs.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Protocol;

[Guid("B7E2A14E-E496-46CE-A4D5-FFD237776AE1")]
public class ChallengeScene_Controller : BaseSceneController
{
    public ChallengeScene_Controller()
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
        // The path is built from the stage's bundle name and XML id. For example, bundle "Stage01"
        // and id "7" give "TextAssets/SpawnInfo/Stage01/7".
        SpawnManager.LoadSceneSpawnPoint(
            "TextAssets/SpawnInfo/" + StageManager.AssetBundleName + "/" + StageManager.XmlID);
        // The camera controller is looked up on the team controller's object. If it is absent, the
        // stage camera set is skipped without error.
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
            // This is only logged, and init carries on with the rest of its steps.
            CommonLogger.Error("LocalPlayerComponent is not find. This can't be happen.");
        }

        GameNetwork.PVETeam.TeamController.enabled = true;

        // PlayerComps and ClientPlayers are indexed in parallel. A null client player marks an
        // empty slot, whose object is hidden instead of placed.
        for (var i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++)
        {
            if (GameNetwork.PVETeam.ClientPlayers[i] != null)
            {
                // A dead player stays inactive, so entering the stage does not bring it back.
                if (!GameNetwork.PVETeam.PlayerComps[i].IsActive &&
                    !GameNetwork.PVETeam.ClientPlayers[i].IsDead)
                {
                    GameNetwork.PVETeam.PlayerComps[i].IsActive = true;
                }

                if (GameNetwork.PVETeam.PlayerComps[i].PVEPlayer != GameNetwork.PVETeam.ClientPlayers[i])
                {
                    GameNetwork.PVETeam.PlayerComps[i].PVEPlayer = GameNetwork.PVETeam.ClientPlayers[i];
                }

                // Every member is put on the same start point, and the client-side position is set
                // to match the transform.
                GameNetwork.PVETeam.PlayerComps[i].transform.position = SpawnManager.Instance.StartPoint.Position;
                GameNetwork.PVETeam.PlayerComps[i].transform.rotation = Quaternion.Euler(SpawnManager.Instance.StartPoint.Rotation);
                GameNetwork.PVETeam.ClientPlayers[i].Position = SpawnManager.Instance.StartPoint.Position;

                GameNetwork.PVETeam.PlayerComps[i].IsNavMeshAgentEnable = false;

                AggroManager.Instance.AddActorInStage(GameNetwork.PVETeam.PlayerComps[i].PVEPlayer);
            }
            else
            {
                GameNetwork.PVETeam.PlayerComps[i].gameObject.SetActive(false);
            }
        }

        // Only the leader's revive is hooked. Release removes it through LeaderIndex, so that
        // index must name the same player at both times.
        GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].PVEPlayer.ReviveHandler += OnPlayerRevive;

        // From here until release, the aggro update runs on each UpdateManager tick.
        UpdateManager.Instance.OnUpdateEvent += AggroManager.Instance.Update;

        AggroManager.OnPlayerSetTarget += this.OnSetPlayerTarget;
        bool[] ignoredAgents;
        // This moves the team to one unit along world forward from the start point, so (0,0,0)
        // becomes (0,0,1). The returned agent flags are not used.
        GameNetwork.PVETeam.TeamController.TeamMove(SpawnManager.Instance.StartPoint.Position + Vector3.forward * 1, 0, out ignoredAgents);
        ClientPVEPlayer.EnableAutoControl = false;

        if (StageManager.Event != null)
        {
            EventSystem.AddEventGroup(GameNetwork.LocalPlayer.ID, StageManager.Event);
        }
    }
    /// <summary>
    /// This runs when the leader revives. It adds every present member to the aggro list again, not
    /// only the leader.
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
    /// Whenever a player is targeted, the whole team targets that attacker. The player argument is
    /// not used.
    /// </summary>
    private void OnSetPlayerTarget(Actor player, Actor attacker)
    {
        GameNetwork.PVETeam.SetTeamTarget(attacker);
    }
    /// <summary>
    /// Release undoes init: it deactivates active components, disables the team controller and
    /// removes the same delegates that init added.
    /// </summary>
    private void OnFinishRelease()
    {
        InteractionManager.ClearAll();

        for (var i = 0; i < GameNetwork.PVETeam.PlayerComps.Length; i++)
        {
            if (GameNetwork.PVETeam.PlayerComps[i].IsActive)
            {
                GameNetwork.PVETeam.PlayerComps[i].IsActive = false;
            }
        }

        GameNetwork.PVETeam.TeamController.enabled = false;

        GameNetwork.PVETeam.PlayerComps[GameNetwork.PVETeam.LeaderIndex].PVEPlayer.ReviveHandler -= OnPlayerRevive;

        AggroManager.OnPlayerSetTarget -= this.OnSetPlayerTarget;

        SpawnManager.RemoveMobList();
        SpawnManager.RemoveDestructibleObjectList();

        AggroManager.Instance.ClearAllAggro();
        UpdateManager.Instance.OnUpdateEvent -= AggroManager.Instance.Update;

        BulletManager.ClearBulletList();

        // A release before the stage has ended keeps the bundle resources loaded.
        if (StageManager.IsEnded) ResourceManager.ClearResourceStore(ResourceStoreType.UnityBundle);
    }

    protected override void InitPreloadGroupList()
    {
        base.SetPreloadGroupList(new string[] { "GeneralEffect", StageManager.AssetBundleName, "InGame" });
    }

    private void OnClientPlayerCreated(ClientPlayer player)
    {
    }

    private void OnPlayerCharacterCreated(PlayerCharacter playerChar)
    {
    }

    /// <summary>
    /// This moves the shared UI object to x=100 and adds the in-game UI. It then opens the
    /// challenge preview for the current wave and titles it with that number, so wave 12 shows
    /// "12".
    /// </summary>
    private void LoadGameUIManager()
    {
        var uiManager = UIManager.Instance.gameObject;
        uiManager.transform.localPosition = new Vector3(100, 0, 0);
        uiManager.AddComponent<InGameUIManager>();

        InfiniteChallengePreviewHandle.Instance.OpenInfiniteChallengePreviewUI(StageManager.Instance.CurrentWave);
        InGameTopRightHandle.Instance.SetICLevelTitle(StageManager.Instance.CurrentWave.ToString());
    }
}
