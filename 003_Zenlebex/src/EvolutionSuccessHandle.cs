/*
 * Shows the evolution-success popup. OpenEvolutionSuccessUI fills in the name and the star row and
 * stores the character and a flag. CutSceneFinished later renders that stored character's
 * portrait, and confirm hands off to team editing. The entrance tween plays on activation only
 * after the flag is set, so OpenEvolutionSuccessUI must run before the panel is enabled.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

public class EvolutionSuccessHandle : MonoBehaviour
{
	#region [Ref From Prefab]
	public GameObject[] Stars = new GameObject[5];

	public UILabel EvolutionSuccessTitle;

	public Transform Character3DTo2DLeftTop;
	public Transform Character3DTo2DRightButton;

	public UILabel CongratulationTitle;
	public UILabel EvolutionCharName;
	public UIButtonHandle ConfirmButton;
	public UILabel ConfirmButtonLabel;

	public TweenScale BackgroundScale;
	public TweenAlpha MainInfoAlpha;
	#endregion

	private EffectController _characterEffectController;
	private EffectController _elementEffectController;

	private PlayerCharacter _evolutionPlayerCharacter = null;
	private ulong _characterID = 0;
	private bool _isTriggerCutscene;

	#region Instance
	private static EvolutionSuccessHandle _instance = null;

	/// <summary>
	/// Returns the cached handle, else searches the scene, else creates the panel. A freshly
	/// created panel is deactivated at once, so it stays hidden until its caller enables it.
	/// </summary>
	public static EvolutionSuccessHandle Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(EvolutionSuccessHandle)) as EvolutionSuccessHandle;
			}

			if (_instance == null)
			{
				UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_EvolutionSuccess);
				_instance = FindObjectOfType(typeof(EvolutionSuccessHandle)) as EvolutionSuccessHandle;
				_instance.gameObject.SetActive(false);
			}
			return _instance;
		}
	}
	#endregion

	public void OpenEvolutionSuccessUI(PlayerCharacter playerCharacter)
	{
		EvolutionCharName.text = playerCharacter.Name;

		// n carries over between the two loops. The first loop turns on stars 0 to Stars-1, and
		// the second turns the rest off. With 3 stars and 5 slots, stars 0–2 show and stars 3–4
		// hide.
		int n = 0;

		for (n = 0; n < playerCharacter.Stars; n++)
		{
			Stars[n].gameObject.SetActive(true);
		}
		for (; n < this.Stars.Length; n++)
		{
			Stars[n].gameObject.SetActive(false);
		}

		_evolutionPlayerCharacter = playerCharacter;
		_isTriggerCutscene = true;
	}

	/// <summary>
	/// Needs OpenEvolutionSuccessUI to have stored the character first. Renders that character,
	/// with its element, into the texture area bounded by the two anchor transforms.
	/// </summary>
	public void CutSceneFinished()
	{
		SetCharacter3DTo2D(_evolutionPlayerCharacter.AttributeID, _evolutionPlayerCharacter.Element);
	}

	private void Awake()
	{
		_instance = this;

		EvolutionSuccessTitle.text = UIUtil.GetUILocalizeMsg(2118);
		CongratulationTitle.text = UIUtil.GetUILocalizeMsg(2134);
		ConfirmButtonLabel.text = UIUtil.GetUILocalizeMsg(9965);
	}

	// Use this for initialization
	private void Start()
	{
		UIEventListener.Get(ConfirmButton.gameObject).onClick += ConfirmButtonOnClick;
	}

	private void OnEnable()
	{
		//進化鏡頭播放完後才執行動畫
		if (_isTriggerCutscene)
		{
			//鏡頭移動結束後才開啟視窗		
			BackgroundScale.PlayForward();
		}
	}

	// Update is called once per frame
	private void Update()
	{

	}

	private void OnDestroy()
	{
		UIEventListener.Get(ConfirmButton.gameObject).onClick -= ConfirmButtonOnClick;
	}

	#region UI Event Function
	/// <summary>
	/// Rewinds both tweens so the next showing starts from the beginning, removes the character
	/// texture and opens team editing.
	/// </summary>
	private void ConfirmButtonOnClick(GameObject gameObject)
	{
		BackgroundScale.ResetToBeginning();
		MainInfoAlpha.ResetToBeginning();

		UIManager.Instance.HideCharacterTexture();
		UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit,true);
	}
	#endregion

	#region Private Functions
	private void SetCharacter3DTo2D(uint attributeID, int elementType)
	{
		UIManager.Instance.SetCharacterTexture(attributeID, Character3DTo2DLeftTop, Character3DTo2DRightButton, elementType);
	}
	#endregion
}
