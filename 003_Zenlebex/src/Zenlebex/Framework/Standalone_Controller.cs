/*
 * Builds an offline single player at scene init. If no local player controller exists, one is
 * spawned and kept across scene loads. A new ClientPlayer with one troop and one character is then
 * created each time, with ids drawn from StandaloneManager.NextUlong, and bound to the component.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Framework
{
    [Guid("FECD8545-76F3-4A2C-ACA0-B6493F20A81E")]
    public class Standalone_Controller : BaseSceneController
    {
        public Standalone_Controller()
            : base()
        {
            this.OnFinishInitHandle += new OnInitHandler(this.OnFinishInit);
        }

        private void OnFinishInit()
        {
            if (GameNetwork.LocalPlayerComponent == null)
            {
                GameObject playerController = ResourceManager.Spawn(PoolType.Prefab, "Prefabs/Characters/SinglePlayerController");
                GameNetwork.LocalPlayerComponent = playerController.GetComponent<PlayerComponent>();
                Object.DontDestroyOnLoad(playerController);
            }
            // The player is replaced on every init, even when an existing controller is reused.
            GameNetwork.LocalPlayer = new ClientPlayer(StandaloneManager.NextUlong, "SinglePlayer", 0, 0, false);
            var troopInfo = new ClientPlayer.TroopInfo(0);
            troopInfo.Troop_ID = StandaloneManager.NextUlong;
            troopInfo.TroopIndex = 0;
            troopInfo.FirstChar = StandaloneManager.NextUlong;
            troopInfo.SecondChar = 0;
            troopInfo.ThirdChar = 0;

            // The character's id is the troop's FirstChar, which links the troop to it. 1UL *
            // 1000UL is 1000.
            var character = new PlayerCharacter(troopInfo.FirstChar, GameNetwork.LocalPlayer.AccountID, ConfigManager.PlayerID, StandaloneManager.NextUlong, 0, 1UL * 1000UL, new ulong[0]);
            GameNetwork.LocalPlayer.AddCharacter(character);

            // The character is added before the troop that refers to it replaces the current one.
            GameNetwork.LocalPlayer.ReplaceTroopInfo(troopInfo);

            GameNetwork.LocalPlayerComponent.Player = GameNetwork.LocalPlayer;
        }
        protected override void InitPreloadGroupList()
        {
            base.SetPreloadGroupList(new string[] { "GeneralEffect" });
        }
    }
}
