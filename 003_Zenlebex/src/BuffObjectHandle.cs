/*
 * Shows one team-bonus entry in a looping scroll list: the bonus name, a character icon for each
 * team group in the bonus, and up to three lines of description. Init takes the row data and
 * passes it to SetData only when it is a TeamBonusAttributeData. SetData clears the tip labels
 * first, then fills the icons and the tips. OnDisable runs the same clearing, so a recycled row
 * does not show the tips of its previous entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
/// <summary>
/// BuffObjectHandle.cs
/// </summary>
/// <remarks>
/// BuffList
/// </remarks>

public class BuffObjectHandle : UILoopScrollItem
{
    public static int TipsLength = 9;
    public UILabel BuffTitle;
    public UILabel Tips1;
    public UILabel Tips2;
    public UILabel Tips3;
    /// <summary>
    /// Slot i shows the group at TeamType[i], so this list must hold at least TeamType.Count icons;
    /// otherwise Icons[index] throws ArgumentOutOfRangeException.
    /// </summary>
    public List<IconCardHandle> Icons = new List<IconCardHandle>();


    #region // MonoBehaviour

    public override void Init(object data)
    {
        this.GameObject.SetActive(true);
        // Any other data type only activates the row and leaves its old contents in place.
        if (data is TeamBonusAttributeData)
        {
            SetData((TeamBonusAttributeData)data);
        }
    }


    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }


    private void OnDisable()
    {
        // Blanks and hides the three tip labels while the row is inactive, so stale text is gone
        // before its next Init.
        InitLabel();
    }

    #endregion  // MonoBehaviour

    #region // function

    private void SetData(TeamBonusAttributeData data)
    {
        // SetTips only turns on labels that get non-empty text, so all three must be cleared and
        // hidden first.
        InitLabel();

        BuffTitle.text = data.Name;

      
        // A zero group, a group with no representative character, or a character missing from the
        // table only logs a debug line. That slot is neither updated nor hidden, so it keeps
        // whatever it showed before.
        for (int index = 0; index < data.TeamType.Count; ++index)
        {
            if (data.TeamType[index] != 0)
            {
                // Maps the group ID to the character that stands for it; 0 means the group has
                // none.
                uint charID = CharactersAttributeData.GetGroupRepresentChar((int)data.TeamType[index]);
                if (charID != 0)
                {

                    CharactersAttributeData tmpCharactersAttributeData;
                    if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(charID, out tmpCharactersAttributeData))
                    {
                        Icons[index].SetCharacterCardConstantData(tmpCharactersAttributeData);
                        Icons[index].gameObject.SetActive(true);
                    }
                    else
                    {
                        CommonLogger.Debug("[BuffObjectHandle.SetData] can't find CharactersAttributeData on UID : " + charID);
                    }
                }
                else
                {
                    CommonLogger.Debug("[BuffObjectHandle.SetData] can't find Characters UID on group : " + data.TeamType[index]);
                }


            }
            else
            {
                CommonLogger.Debug("[BuffObjectHandle.SetData] CharactersAttributeID can't be 0 on index : " + index);
            }
        }

        int tmpIndex=0;
        // Hides the slots past the last team entry. For example, 2 entries and 4 icons hide slots
        // 2 and 3.
        for (tmpIndex = data.TeamType.Count; tmpIndex < Icons.Count; ++tmpIndex)
        {
            Icons[tmpIndex].gameObject.SetActive(false);
        }

        SetTips(data.Comment);
    }

    private void SetTips(string comment)
    {
        // Splits the comment at newline characters, one piece per tip label.
        string[] content = UIUtil.CutString(comment, "\n".ToCharArray());
        string tmpContent1 = string.Empty;
        string tmpContent2 = string.Empty;
        string tmpContent3 = string.Empty;

        // Only 1 to 3 pieces are placed. Any other count leaves all three strings empty, so no tip
        // is shown. For example, "A\nB" puts A in Tips1 and B in Tips2.
        switch (content.Length)
        {
            case 1:
                tmpContent1 = content[0];
                break;
            case 2:
                tmpContent1 = content[0];
                tmpContent2 = content[1];
                break;
            case 3:
                tmpContent1 = content[0];
                tmpContent2 = content[1];
                tmpContent3 = content[2];
                break;
        }

        // An empty piece leaves its label hidden, as InitLabel left it.
        if (!string.IsNullOrEmpty(tmpContent1))
        {
            Tips1.text = tmpContent1;
            Tips1.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(tmpContent2))
        {
            Tips2.text = tmpContent2;
            Tips2.gameObject.SetActive(true);
        }
        if (!string.IsNullOrEmpty(tmpContent3))
        {
            Tips3.text = tmpContent3;
            Tips3.gameObject.SetActive(true);
        }

    }

    private void InitLabel()
    {

        Tips1.text = string.Empty;
        Tips2.text = string.Empty;
        Tips3.text = string.Empty;

        Tips1.gameObject.SetActive(false);
        Tips2.gameObject.SetActive(false);
        Tips3.gameObject.SetActive(false);

    }
    #endregion  // function


}
