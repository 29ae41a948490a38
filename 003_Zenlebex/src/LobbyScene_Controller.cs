/*
 * Runs the lobby scene. It plays the menu music and builds the lobby UI, which may open the post
 * list once. It makes sure a local player controller exists and survives scene loads, binds it to
 * the local player at the origin and lays out the current troop's characters. The troop is laid
 * out again each time the current troop changes. Release unsubscribes, hides the three character
 * slots, resets their transforms and removes the "Lobby" event group. Whether characters are shown
 * depends on the lottery cutscene state and event flag 902.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

[Guid("367C4FBE-286F-4845-86AA-60D79E3A9C51")]
public class LobbyScene_Controller : BaseSceneController
{
    /// <summary>
    /// Troop slot i is placed at (X[i], Y, Z[i]). Slot 0 sits at (0,0,2), and slots 1 and 2 sit at
    /// x=2 and x=-2, 0.2 nearer. Each array has three entries.
    /// </summary>
    readonly float[] _lobbyCharsPosX = { 0f, 2f, -2f }; // char position
    readonly float[] _lobbyCharsPosZ = { 2f, 1.8f, 1.8f };
    readonly float _lobbyCharsPosY = 0;
    public LobbyScene_Controller()
        : base()
    {
        this.OnFinishPreloadHandle += new OnLoadHandler(OnFinishPreload);
        this.OnFinishInitHandle += new OnInitHandler(this.OnFinishInit);
        this.OnFinishReleaseHandle += new OnReleaseHandler(this.OnFinishRelease);
    }

    private void OnFinishPreload()
    {
        AudioManager.CurrentBGM = "BGM/Menu";
    }
    private void OnFinishInit()
    {
        AggroManager.Instance.InitCampData();
        // The lobby scene's root of the lottery and NFC background.
        new GameObject("NfcSceneRoot");

        LoadLobbyUIManager();

        if (GameNetwork.LocalPlayerComponent == null)
        {
            // The controller is spawned only when none exists and is kept across scene loads, so
            // later lobby visits reuse it.
            GameObject playerController = ResourceManager.Spawn(PoolType.Prefab, "Prefabs/Characters/SinglePlayerController");
            GameNetwork.LocalPlayerComponent = playerController.GetComponent<PlayerComponent>();
            GameNetwork.LocalPlayerComponent.GameObject.name = Server.LobbyView.Agent.Nickname;

            UnityEngine.Object.DontDestroyOnLoad(playerController);
        }
        // The component is rebound when the local player object has changed since the last visit.
        if (GameNetwork.LocalPlayerComponent.Player != GameNetwork.LocalPlayer)
        {
            GameNetwork.LocalPlayerComponent.Player = GameNetwork.LocalPlayer;
        }

        GameNetwork.LocalPlayerComponent.Transform.position = Vector3.zero;
        GameNetwork.LocalPlayerComponent.Transform.localRotation = Quaternion.identity;
        // Release removes this subscription and the "Lobby" event group added below.
        GameNetwork.LocalPlayerComponent.OnCurrentTroopChanged += this.OnTroopInfoChanged;
        GameNetwork.LocalPlayerComponent.IsActive = true;
        LoadLobbyTroop();
        EventSystem.AddEventGroup(GameNetwork.LocalPlayer.ID, "Lobby");

        DepositManager.Instance.RetryUpdateBillingState();
    }

    private void OnFinishRelease()
    {
        if (GameNetwork.LocalPlayerComponent != null)
        {
            GameNetwork.LocalPlayerComponent.OnCurrentTroopChanged -= this.OnTroopInfoChanged;
            // Slots 0 to 2 are hidden by index, matching the three lobby positions.
            GameNetwork.LocalPlayerComponent.SetCharacterActive(0, false);
            GameNetwork.LocalPlayerComponent.SetCharacterActive(1, false);
            GameNetwork.LocalPlayerComponent.SetCharacterActive(2, false);
            GameNetwork.LocalPlayerComponent.ResetCharactersTransform();
            GameNetwork.LocalPlayerComponent.IsActive = false;
        }
        // This runs even when the component is null.
        EventSystem.RemoveEventGroup(GameNetwork.LocalPlayer.ID, "Lobby");
    }
    protected override void InitPreloadGroupList()
    {
        base.SetPreloadGroupList(new string[] { "GeneralEffect" });
    }

    private void OnTroopInfoChanged()
    {
        LoadLobbyTroop();
    }

	void LoadLobbyUIManager()
	{
		GameObject uiManager = UIManager.Instance.gameObject;
        uiManager.transform.localPosition = new Vector3(100, 0, 0);
        uiManager.AddComponent<LobbyUIManager>();

		// 우편 이벤트 알림창 체크
		if(Singleton<GameSettingManager>.Instance.IsOpenedPostUI == false)
		{
			int[] nEventIds = {902}; // 새로운 메일 수신시의 eventId 값
			// The flags come back in the order of the ids, so bFlags[0] belongs to event 902.
			bool[] bFlags = GameNetwork.LocalPlayer.GetEventFlags(nEventIds);
			if(bFlags[0] == true)
			{
				PostListHandle.Instance.OpenUI();
			}

			// The setting is set whether or not the post list opened. The check therefore runs
			// only until the setting is true.
			Singleton<GameSettingManager>.Instance.IsOpenedPostUI = true;
		}
	}

	int GetCharacterLength()
    {
        ClientPlayer player = GameNetwork.LocalPlayerComponent.Player;
        // This is the character count of the player's current troop.
        return player.TroopInfos[player.CurrentTroopIndex].CharList.Length;
    }

	/// <summary>
	/// The character object is looked up by the id at charIndex in the current troop. It returns
	/// null when no object is stored for that id.
	/// </summary>
	GameObject GetCharacter(int charIndex)
    {
        GameObject characterObject = null;
        PlayerComponent component = GameNetwork.LocalPlayerComponent;
        if (component.PlayerCharacterObjects.ContainsKey(component.Player.TroopInfos[component.Player.CurrentTroopIndex].CharList[charIndex]))
        {
            characterObject = component.PlayerCharacterObjects[component.Player.TroopInfos[component.Player.CurrentTroopIndex].CharList[charIndex]];		
        }
        return characterObject;
    }

	void LoadLobbyTroop()
	{
        GameObject objPlayer = GameNetwork.LocalPlayerComponent.GameObject;
        // Movement, camera control and the nav agent are turned off on the player object while in
        // the lobby.
        objPlayer.GetComponent<MovementController>().enabled = false;
        objPlayer.GetComponent<CameraController>().enabled = false;
        objPlayer.GetComponent<UnityEngine.NavMeshAgent>().enabled = false;
		
		// Nothing is shown during a lottery cutscene. When flag 902 is set, the troop shows only
		// if UIManager.IsShowLobbyTroop is true; otherwise it always shows.
		if(false == LotteryManager.IsPlayingCutscene)
		{
			int[] nEventIds = { 902 }; // 새로운 메일 수신시의 eventId 값
			bool[] bFlags = GameNetwork.LocalPlayer.GetEventFlags(nEventIds);
			if(bFlags[0] == true)
			{
				if(UIManager.IsShowLobbyTroop == true)
				{
					ShowTroopModel();
				}
			}
			else
			{
				ShowTroopModel();
			}
		}
	}

    private void ShowTroopModel()
    {
        for (int i = 0; i < this.GetCharacterLength(); i++)
        {
            GameObject currentCharacter = this.GetCharacter(i);
            if (currentCharacter != null)
            {
                // The slot index i picks the position from the three-entry arrays. The rotation is
                // reset before the character is activated.
                currentCharacter.transform.localPosition = new Vector3(_lobbyCharsPosX[i], _lobbyCharsPosY, _lobbyCharsPosZ[i]);
                currentCharacter.transform.rotation = Quaternion.identity;
                GameNetwork.LocalPlayerComponent.SetCharacterActive(i, true);
                currentCharacter.GetComponent<AnimationController>().PlayMotion(MotionIDType.Idle);
            }
        }
    }
}
