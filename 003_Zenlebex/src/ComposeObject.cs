/*
 * One row of the material list. Init stores the character ID and fills the card. Start subscribes
 * the row to ComposeHandle.OnMaterialDecided, so every row restyles itself whenever the selection
 * changes. Clicking a row toggles it as the material, and masked rows answer with a message
 * instead.
 */
using UnityEngine;
using Zenlebex.Sqs.Common.Class;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common.AttributeDatas;

public class ComposeObject : UILoopScrollItem 
{	
	private ulong _charID;
	
	public IconCardHandle MaterialChar;
	
	public override void Init(object data) 
	{
		GameObject.SetActive(true);
		if(data is PlayerCharacter)
		{
			SetData((PlayerCharacter)data);
		}
	}
	
	private void Start()
	{
		ComposeHandle.Instance.OnMaterialDecided += OnMatCharDecided;
		MaterialChar.ColliderOnClickDelegate = MaterialCharOnClick;
	}
	
	private void Update()
	{
	}

	private void SetData(PlayerCharacter data)
	{
		_charID = data.CharacterID;
		MaterialChar.SetCharacterCardConstantData(data.CharactersAttribute);
		MaterialChar.SetLevel(data.LV);
	}
	
	private void MaterialCharOnClick(GameObject go)
	{
		// A masked card cannot be chosen.
		if(!MaterialChar.Mask.activeSelf)
		{
			// Clicking the card that is already chosen sends 0, which clears the material slot.
			if(ComposeHandle.Instance.MaterialChar != _charID)
			{
				ComposeHandle.Instance.SetMaterialChar(_charID);
			}
			else
			{
				ComposeHandle.Instance.SetMaterialChar(0);
			}
		}
		else
		{
			UIUtil.ShowConfirmBox(UIUtil.GetUILocalizeMsg(2708), null);
		}
	}
	
	private void OnMatCharDecided(ulong charID)
	{
		// With nothing chosen, masked rows lose their darkening and the others lose their
		// highlight; when another row is chosen this one is darkened; the chosen row is
		// highlighted and not dark.
		if(charID == 0)
		{
			if(MaterialChar.Mask.activeSelf)
			{
				MaterialChar.SetDark(false);
			}
			else
			{
				MaterialChar.SetSelected(false);
			}
		}
		else if(charID != _charID)
		{
			MaterialChar.SetDark(true);
			MaterialChar.SetSelected(false);
		}
		else
		{
			MaterialChar.SetDark(false);
			MaterialChar.SetSelected(true);
		}
	}
}
