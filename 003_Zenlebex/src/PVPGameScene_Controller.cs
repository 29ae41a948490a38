/*
 * Builds a PVP stage. Preload sets the stage music, and switch loads the spawn points and applies
 * the camera set on the local player's controller. Init walks the player spawn points, binding
 * PVPLocalPlayers to Camp2 points and PVPEnemyPlayers to Camp3 points. For each match it spawns a
 * PVPPlayerController, appends it to StageManager's PVPPlayerComps and adds it to aggro, then
 * turns off the players' AI and starts aggro updates. Release clears interactions, aggro and
 * bullets, and clears the bundle resources only once the stage has ended.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Protocol;

[Guid("B7E2A14E-E496-46CE-A4D5-FFD237776AE1")]
public class PVPGameScene_Controller : BaseSceneController
{
    public PVPGameScene_Controller()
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
        SpawnManager.LoadSceneSpawnPoint(
            "TextAssets/SpawnInfo/" + StageManager.AssetBundleName + "/" + StageManager.XmlID);
        // Here the camera controller is taken from the local player's component, not from a team
        // controller.
        var cameraController = GameNetwork.LocalPlayerComponent.GetComponent<CameraController>();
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
            CommonLogger.Error("LocalPlayerComponent is not find. This can't be happen.");
        }
        // Like the check above, this is only logged.
        if (StageManager.Instance.PVPEnemyPlayers == null)
        {
            CommonLogger.Error("PVP Players is not find. This can't be happen.");
        }

        // This counts the Camp2 points seen so far. It gives the local index and is subtracted to
        // get the enemy index.
        int localPlayerCount = 0;
        for (var i = 0; i < SpawnManager.Instance.PlayerSpawnPoints.Count; i++)
        {
            var spawnPoint = SpawnManager.Instance.PlayerSpawnPoints[i];
            ClientPVPPlayer pvpPlayer = null;
            // Points of any other camp leave pvpPlayer null, so nothing is spawned for them.
            if (spawnPoint.Camp == CampType.Camp2)
            {
                localPlayerCount++;
                // A local player is matched to a spawn point by the count of local-camp points
                // seen so far, so enemy points before it do not shift the local index.
                if (localPlayerCount - 1 < StageManager.Instance.PVPLocalPlayers.Length)
                {
                    pvpPlayer = StageManager.Instance.PVPLocalPlayers[localPlayerCount - 1];
                    pvpPlayer.IsEnemy = false;
                    pvpPlayer.Camp = (int)spawnPoint.Camp;
                }
                else
                {
                    // Local-camp points beyond the local player list are skipped.
                    continue;
                }
            }
            else if (spawnPoint.Camp == CampType.Camp3)
            {
                // For points [Camp2, Camp3, Camp2, Camp3], the enemy indices are 1-1=0 and 3-2=1.
                // Points of other camps still count in i and shift later enemy indices.
                var enemyIndex = i - localPlayerCount;
                if (enemyIndex < StageManager.Instance.PVPEnemyPlayers.Length)
                {
                    pvpPlayer = StageManager.Instance.PVPEnemyPlayers[enemyIndex];
                    pvpPlayer.IsEnemy = true;
                    pvpPlayer.Camp = (int)spawnPoint.Camp;
                }
                else
                {
                    continue;
                }
            }

            if(pvpPlayer != null)
            {
                // The controller is spawned directly at the point's position and rotation.
                GameObject playerController = ResourceManager.Spawn(
                        PoolType.Prefab,
                        "Prefabs/Characters/PVPPlayerController",
                        null,
                        spawnPoint.Position,
                        Quaternion.Euler(spawnPoint.Rotation));
                PVPPlayerComponent component = playerController.GetComponent<PVPPlayerComponent>();

                pvpPlayer.Position = spawnPoint.Position;
                pvpPlayer.Rotation = Quaternion.Euler(spawnPoint.Rotation);
                component.PVPPlayer = pvpPlayer;

                // The array grows by one for each spawned player, so it must already be non-null.
                // The new component fills the last slot.
                System.Array.Resize<PVPPlayerComponent>(ref StageManager.Instance.PVPPlayerComps, StageManager.Instance.PVPPlayerComps.Length + 1);
                StageManager.Instance.PVPPlayerComps[StageManager.Instance.PVPPlayerComps.Length - 1] = component;

                AggroManager.Instance.AddActorInStage(component.PVPPlayer);
            }
        }

        // AI is disabled only after all players have been spawned.
        StageManager.Instance.DisablePVPPlayerAI();
        UpdateManager.Instance.OnUpdateEvent += AggroManager.Instance.Update;
    }

    private void OnFinishRelease()
    {
        // Only interactions, aggro, the update hook and bullets are cleared here. The spawned PVP
        // components are left as they are.
        InteractionManager.ClearAll();

        AggroManager.Instance.ClearAllAggro();
        UpdateManager.Instance.OnUpdateEvent -= AggroManager.Instance.Update;

        BulletManager.ClearBulletList();

        // pool clear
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

    private void LoadGameUIManager()
    {
        var uiManager = UIManager.Instance.gameObject;
        uiManager.transform.localPosition = new Vector3(100, 0, 0);
        // The UI root is offset to x=100, and the PVP version of the in-game UI is attached.
        uiManager.AddComponent<PVPInGameUIManager>();
    }
}
