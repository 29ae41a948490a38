/*
 * Shows the local player's skill buttons, cooldown overlays and countdown labels, and turns a
 * button press into a skill request. On Start it registers click handlers, loads icons for the
 * current character, and subscribes to character changes and to the UIManager update event;
 * OnDestroy removes those subscriptions. Each UI update reads the cooldown of the four skill slots
 * and shows or hides their overlays. The per-slot flags make the show-and-bounce step run once
 * when a cooldown starts, and the hide step run once when it ends.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;

public class InGameButtonRightHandle : MonoBehaviour 
{
	public GameObject[] SkillButtonGameObject = new GameObject[5];
	public UIJellyButtonHandle[] SkillButtonTweenHandle = new UIJellyButtonHandle[4];
	public TweenPosition[] SkillButtonTweenPosition = new TweenPosition[4];
	public UISprite[] SkillSprite = new UISprite[4];
	public UISprite[] SkillCDSprite = new UISprite[5];
	public UILabel[] SkillCDTimeLabel = new UILabel[5];
	
	/// <summary>
	/// One flag per button slot: true while that slot's cooldown overlay is shown.
	/// </summary>
	bool[] _skillCDFlag = new bool[5];
	int _skillButtonPostionXDistance = -140;
	
	void Awake()
	{
		if(GameNetwork.ConnectionStatus == GameNetwork.ConnectStatus.PVE)
		{
			// Button slot 4 starts hidden in either connection status.
			SkillButtonGameObject[4].gameObject.SetActive(false);
		}
		else
		{
			SkillButtonGameObject[4].gameObject.SetActive(false);
		}	
	} 
	
	void Start () 
	{
		for(int index=0; index<SkillButtonGameObject.Length; index++)
		{
			UIEventListener.Get(SkillButtonGameObject[index]).onClick += SkillButtonOnClick;
		}
		
		GameNetwork.LocalPlayer.OnCharacterChanged += CharacterChanged;
		// Loads icons for the character active at startup; later changes arrive through
		// CharacterChanged.
		SetCharacterSkillData(GameNetwork.LocalPlayer.GetCharacter(GameNetwork.LocalPlayer.CurrentCharacterID));
		
		UIManager.UpdateEvent += Updating;
	}
	
	void OnDestroy()
	{
		GameNetwork.LocalPlayer.OnCharacterChanged -= CharacterChanged;
		
		UIManager.UpdateEvent -= Updating;
	}
	
	void Updating(GameObject dispatcher)
	{
		if(GameNetwork.LocalPlayer.CurrentPlayerCharacter == null)
		{
			return;
		}
		
		PlayerCharacter playerCharacter = GameNetwork.LocalPlayer.CurrentPlayerCharacter;
		
		// Only the first four slots are polled; slot index 0 maps to Skill1 and SkillAttack1,
		// index 3 to Skill4 and SkillAttack4.
		for(int index=0; index<4; index++)
		{
			int skillData = 0;
			Character.AttackType attackType = Character.AttackType.SkillAttack0;
			
			switch(index)
			{
				default:
				case 0:
					skillData = playerCharacter.Skill1;
					attackType = Character.AttackType.SkillAttack1;
					break;
				
				case 1:
					skillData = playerCharacter.Skill2;
					attackType = Character.AttackType.SkillAttack2;
					break;
				
				case 2:
					skillData = playerCharacter.Skill3;
					attackType = Character.AttackType.SkillAttack3;
					break;
				
				case 3:
					skillData = playerCharacter.Skill4;
					attackType = Character.AttackType.SkillAttack4;
					break;
			}
			
			// A skill value of 0 means the slot is empty, so its overlay is left untouched.
			if(skillData == 0)
				continue;

			CDTimeState cDTimeState = GameNetwork.LocalPlayer.GetSkillCDTime(attackType);
				
			if(cDTimeState.CD > 0.0f)
			{
				SkillCDSprite[index].fillAmount = cDTimeState.CDRatio;
				// The label rounds up, so 2.3 seconds left shows "3" and the number reaches 0 only
				// when the cooldown ends.
				SkillCDTimeLabel[index].text = Mathf.Ceil(cDTimeState.CD).ToString();
				
				// Runs only on the first frame of a cooldown, so the jelly tween plays once per
				// cooldown instead of every frame.
				if(_skillCDFlag[index] == false)
				{
					SkillCDSprite[index].gameObject.SetActive(true);
					SkillCDTimeLabel[index].gameObject.SetActive(true);
					SkillButtonTweenHandle[index].ClickCutScenePlayer(0.3f);
					_skillCDFlag[index] = true;
				}
			}
			else
			{
				if(_skillCDFlag[index] == true)
				{
					SkillCDSprite[index].gameObject.SetActive(false);
					SkillCDTimeLabel[index].gameObject.SetActive(false);
					
					_skillCDFlag[index] = false;
				}
			}	
		}
	}
	
	void SkillButtonOnClick(GameObject gameObject)
	{
		// Clicks made during the global cooldown are dropped.
		if(GameNetwork.LocalPlayer.IsGCD() == true)
		{
			return;
		}
		
		// Only the first four of the five buttons can start a skill; index 0 becomes attack type
		// value 1.
		for(int index=0; index<SkillButtonGameObject.Length-1; index++)
		{
			if(gameObject == SkillButtonGameObject[index])
			{
				Character.AttackType attackType = (Character.AttackType)(index+1);
				CDTimeState cDTimeState = GameNetwork.LocalPlayer.GetSkillCDTime(attackType);
				
				// The skill fires only when its cooldown is exactly zero; StopSkill ends the
				// running skill before the new one is set.
				if(cDTimeState.CD == 0.0f)
				{
					GameNetwork.LocalPlayer.StopSkill();
					GameNetwork.LocalPlayer.EnabledSkill = (Character.AttackType)(index+1);
				}
				
				break;
			}
		}
	}
	
	void CharacterChanged(ulong oldCharacterID, ulong nowCharacterID)
	{
		SetCharacterSkillData(GameNetwork.LocalPlayer.CurrentPlayerCharacter);
	}
	
	void SetCharacterSkillData(PlayerCharacter playerCharacter)
	{
		for(int index=0; index<SkillButtonGameObject.Length; index++)
		{
			// Skills[0] is skipped, so button i shows Skills[i + 1]. With 5 skills, buttons 0 to 3
			// can show and button 4 is hidden.
			if(index < playerCharacter.Skills.Count-1)
			{
				// A skill ID missing from the skill table leaves that button as it was, neither
				// shown nor hidden.
				if(BaseData<int, SkillAttributeData>.Data.ContainsKey(playerCharacter.Skills[index + 1]))
				{
					SetSkillSprite(index, playerCharacter.Skills[index + 1]);
					SkillButtonGameObject[index].SetActive(true);
					// Rewinds the slide-in tween so the button animates again on each character
					// change.
					SkillButtonTweenPosition[index].ResetToBeginning();
					SkillButtonTweenPosition[index].PlayForward();
				}
			}
			else
			{
				SkillButtonGameObject[index].SetActive(false);
			}
		}
	}
	
	void SetSkillSprite(int index, int skillID)
	{
		UIManager.Instance.SetSpriteAtlasAndSpite(SkillSprite[index], BaseData<int, SkillAttributeData>.Data[skillID].IconAtlas, BaseData<int, SkillAttributeData>.Data[skillID].IconSprite);
	}
}
