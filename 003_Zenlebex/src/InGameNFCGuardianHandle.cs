/*
 * Plays a full-screen guardian cutscene when an NFC character tag is read, then spawns that
 * character as a follower beside the local player. EnableNFC wires static NFC read and lost
 * handlers, and these send work to the single Instance set in Awake. While the cutscene is
 * enabled, game time is frozen and the two main UI roots are hidden. Disabling the component
 * restores both. A special-attack tag makes an existing follower use a skill. Losing the tag of
 * the current follower's character despawns that follower.
 */
using System;
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework;

public class InGameNFCGuardianHandle : MonoBehaviour
{
	public UITexture Speedline_1;
	public UITexture Speedline_2;
	public UIPlayTween PlayTween;
	public UIPanel[] CharPanel;

    public float Duration = 1f;
	public float Offset_1 = 5f;
	public float Offset_2 = 5f;

    private float _timer;
	private float _recoverTimeScale = 1f;
	private int EnableCharIndex;
	private UInt32 EnableCharAttrID;
	public static InGameNFCGuardianHandle Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
    {
		// Stores the current time scale before freezing, so OnDisable returns to that value
		// instead of 1.
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraProgrammerUIRoot, false);
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraDesignerUIRoot, false);

		_recoverTimeScale = Time.timeScale;
		Time.timeScale = 0f;
   
		if (PlayTween != null)
        {
            PlayTween.Play(true);
            // The countdown uses real delta time in Update, because game time is frozen at this
            // point.
            _timer = Duration;
        }
    }
    
    void OnDisable()
    {
		this.gameObject.SetActive(false);

		Time.timeScale = _recoverTimeScale;
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraProgrammerUIRoot, true);
		UIManager.Instance.SetUIRootVisible(UIManager.UIRootType.CameraDesignerUIRoot, true);
    }

    void Update()
    {
        float delta = Zenlebex.Sqs.Common.TimeService.RealDeltaTime;
        _timer -= delta;

        if (_timer > 0)
		{
			if(Speedline_1 != null)
			{
				Rect uvRec = Speedline_1.uvRect;
				// The speed lines scroll by UV offset, for example 5 × 0.02 s = 0.1 per frame.
				uvRec.x += Offset_1 * delta;
				Speedline_1.uvRect = uvRec;
			}
		
			if(Speedline_2 != null)
			{
				Rect uvRec = Speedline_2.uvRect;
				uvRec.x += Offset_2 * delta;
				Speedline_2.uvRect = uvRec;
			}
        }
		else
		{
			CharInfoData follower;
			follower = new CharInfoData();
			follower.CharTypeID = EnableCharAttrID;
			// The follower is built with fixed experience and no equipment, using the attribute ID
			// saved by PlayCutScene.
			follower.Exp = 50000;
			follower.EquipIDs = new ulong[0];
            
            if (StageManager.Instance.ClientFollower != null)
            {
                StageManager.Instance.DespawnFollower();
            }
			// Any existing follower is despawned first, so only one follower is present at a time.
			StageManager.Instance.SetFellow(follower);
			StageManager.Instance.ClientFollower.EnableAutoSkill = false;

			// Spawns inside a unit-radius sphere around the player, so the follower does not
			// appear exactly on the player's spot.
			StageManager.Instance.SpawnFollowerAtPosition(GameNetwork.LocalPlayer.Position + UnityEngine.Random.insideUnitSphere, GameNetwork.LocalPlayer.Rotation);
			EffectManager.Instance.StartEffect(StageManager.Instance.followeComp.GameObject, "System_Change");
			// Disabling the component runs OnDisable, which restores time scale and the UI roots.
			this.enabled = false;
		}
    }

	public void PlayCutScene(UInt32 charAttrID)
	{
		int charIndex = 0;
		// Each of the five listed attribute IDs selects its own panel, and any other ID falls back
		// to panel 0.
		switch(charAttrID)
		{
		case 50001013:		charIndex = 0;		break;
		case 50101013:		charIndex = 1;		break;
		case 51001013:		charIndex = 2;		break;
		case 51101013:		charIndex = 3;		break;
		case 50102013:		charIndex = 4;		break;
		}
		// Activating and enabling the component runs OnEnable, which freezes time and restarts the
		// countdown.
		this.gameObject.SetActive(true);
		this.enabled = true;

        // The panel from the previous cutscene is switched off before the new one is chosen.
        CharPanel[EnableCharIndex].enabled = false;
      
		if(charIndex<CharPanel.Length)
		{
			EnableCharAttrID = charAttrID;

			CharPanel[charIndex].enabled = true;
			EnableCharIndex = charIndex;
		}
	}

	public static InGameNFCGuardianHandle Create()
	{
		// create the new item.
		string charPath = "InGame/NFCGuardian_Panel";
		Vector3 CharPos = Vector3.zero;

		GameObject newObj = UIManager.SpawnUI(charPath);
		if (newObj == null)
		{
			return null;
		}

		UIManager.Instance.SetParent(newObj, UIManager.Instance.Camera1FocusUIRootCenter, CharPos);
		// The panel starts hidden; PlayCutScene activates it.
		newObj.SetActive(false);

		return newObj.GetComponent<InGameNFCGuardianHandle>();
	}

	public static void EnableNFC(bool enabled)
	{
		if(enabled == true)
		{
			NFCManager.Instance.OnNewUIDHandler += OnBLENFCUIDRead;
			NFCManager.Instance.OnLostUIDHandler += OnBLENFCUIDLost;
			NFCManager.Instance.EnableBLENFC = true;
		}
		else
		{
			NFCManager.Instance.OnNewUIDHandler -= OnBLENFCUIDRead;
			NFCManager.Instance.OnLostUIDHandler -= OnBLENFCUIDLost;
			NFCManager.Instance.EnableBLENFC = false;
		}
	}

	private static void OnBLENFCUIDRead(string uidStr)
	{
		// 人物 信用卡卡片
		UInt32 charAttlID = NFCTagMap.Instance.GetAttrID(NFCTagMap.TagType.CharTag, uidStr);
		// A character tag takes priority; the special-attack lookup runs only when the UID maps to
		// no character.
		if(charAttlID != 0)
		{
			Instance.PlayCutScene(charAttlID);
		}
		else
		{
			// 武器 會員卡B1
			charAttlID = NFCTagMap.Instance.GetAttrID(NFCTagMap.TagType.Sp_Atk_Tag, uidStr);
			ClientFollower client = StageManager.Instance.ClientFollower;
			if(client != null && charAttlID!=0 )
			{
				EffectManager.Instance.StartEffect(StageManager.Instance.followeComp.GameObject, "50005_skill3");
				StageManager.Instance.ClientFollower.EnableSkill((int)charAttlID);
                // A follower with no target gets the nearest actor from the aggro manager, so the
                // skill has something to hit.
                if (StageManager.Instance.ClientFollower.Target == null)
                {
                    Zenlebex.Sqs.Common.Class.Actor nearestActor = AggroManager.Instance.GetNearestTarget(StageManager.Instance.ClientFollower);
                    StageManager.Instance.ClientFollower.Target = nearestActor;
                }
			}
		}
	}

	private static void OnBLENFCUIDLost(string uidStr)
	{
		// 人物 信用卡卡片
		UInt32 charAttlID = NFCTagMap.Instance.GetAttrID(NFCTagMap.TagType.CharTag, uidStr);
		if(charAttlID != 0)
		{
			// Only the tag matching the current follower's attribute UID removes that follower;
			// other character tags are ignored.
			if(StageManager.Instance.ClientFollower != null && charAttlID == StageManager.Instance.ClientFollower.CharacterAttribute.UID)
			{
				if( Instance.enabled == true )
				{
					// Ends a running cutscene early, which also restores the time scale.
					Instance.enabled = false;
				}


                if (StageManager.Instance.ClientFollower != null)
                {
                    StageManager.Instance.DespawnFollower();
                }
                StageManager.Instance.ClientFollower = null;
            }
		}
	}
    
}
