/*
 * Shows a character's icon card, level and name, and lets the player choose one of three AI modes.
 * SetCharData fills the display and registers the button handlers once when clicks are allowed. A
 * click on a different mode asks PVPBattlePrepareHandle to apply it and passes DisplayAIMode as
 * the callback. DisplayAIMode presses the matching button, releases the others and shows that
 * mode's hint. OnDestroy removes the handlers only if they were added.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// CharCardInfoHandle.cs
/// </summary>
/// <remarks>
///  UI5-2 PVP/PVE 
/// </remarks>
public class CharCardInfoHandle : MonoBehaviour
{

    public SimpleIconCardHandle IconCard;
    public UILabel Level;
    public UILabel CharName;
    public UILabel AIHint;

    /// <summary>
    /// <see cref ="BuffsAttributeData.AIAttackModeID"/>
    ///  AI 0->1->2
    /// </summary>
    public UIButtonHandle[] AIButton = new UIButtonHandle[3];

    /// <summary>
    /// The mode last drawn by DisplayAIMode; clicks on the button for this mode send no request.
    /// </summary>
    private AITypeEnum _AIType;
    /// <summary>
    /// Stops repeated SetCharData calls from adding the click handler more than once.
    /// </summary>
    private bool _isRegistered = false;

    #region  // API

    /// <param name="playerCharacter">  Character</param>
    /// <param name="isButtonClickable"></param>
    public void SetCharData(PlayerCharacter playerCharacter, bool isButtonClickable)
    {
        if (playerCharacter == null)
        {
             // A null character hides the whole panel.
             gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Once registered, the handlers stay until destroy, even if a later call passes false.
        if (isButtonClickable && !_isRegistered)
        {
            RegisterBtnEvent();
        }

		IconCard.CharacterID = playerCharacter.CharacterID;
        IconCard.SetCharData(playerCharacter.CharactersAttribute);
        // For example, level 12 shows as "LV12".
        Level.text = "LV" + playerCharacter.LV;
        CharName.text = playerCharacter.CharactersAttribute.Name; 
    }

    public void SetAIMode(AITypeEnum type)
    {
        DisplayAIMode(type);
    }
    #endregion // API
    #region // MonoBehaviour

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {        
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDestroy()
    {
        if (_isRegistered)
        {
            for (int i = 0; i < AIButton.Length; i++)
            {
                UIEventListener.Get(AIButton[i].gameObject).onClick -= AIButtonOnClick;
            }
        }
    }
    #endregion // MonoBehaviour

    #region // function

    private void AIButtonOnClick(GameObject go)
    {
        for (int i = 0; i < AIButton.Length; ++i)
        {
            // The button index is cast to the mode value. The display changes only if
            // PVPBattlePrepareHandle calls DisplayAIMode back.
            if (AIButton[i].gameObject == go && _AIType != (AITypeEnum)i)
            {
                PVPBattlePrepareHandle.Instance.SetAIMode(
                    IconCard.CharacterID,
                    (byte)i,
                    DisplayAIMode);
            }

        }
    }

    private void RegisterBtnEvent()
    {
        for (int i = 0; i < AIButton.Length; i++)
        {
            UIEventListener.Get(AIButton[i].gameObject).onClick += AIButtonOnClick;
        }
        _isRegistered = true;
    }

    private void DisplayAIMode(AITypeEnum type)
    {

        _AIType = type;

        for (int i = 0; i < AIButton.Length; ++i)
        {
            if (i == (int)type)
            {
                AIButton[i].SetPress();
                BuffsAttributeData data;
                // The hint key is AIAttackModeID plus the button index; for example, index 2 reads
                // AIAttackModeID + 2. If the key is missing, the hint keeps its previous text.
                if (BaseData<int, BuffsAttributeData>.Data.TryGetValue((int)BuffsAttributeData.AIAttackModeID + i, out data))
                {
                    AIHint.text = data.Comment;
                }
            }
            else
            {
                AIButton[i].SetNormal();
            }
        }
    }
    #endregion // function
}
