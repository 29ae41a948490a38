using UnityEngine;
using Zenlebex.Sqs.Common;

/// <summary>
/// One row of the rank board: rank and name, plus the value the active sort type fills in through
/// RankBoardHandle's customize callbacks.
/// </summary>
public class RankInfoObjectHandle : UILoopScrollItem
{
    public UILabel RankValueLabel;
    public UILabel NameLabel;
    public UILabel InfoKeyLabel;
    public UILabel InfoValueLabel;
    public GameObject HighlightGameObject;

    public override void Init(object data)
    {
        GameObject.SetActive(true);
        if (data is PvPInfoData)
        {
            PvPInfoData infoData = (PvPInfoData)data;
            RankValueLabel.text = infoData.Ranking.ToString();
            NameLabel.text = infoData.Nickname;
            if (RankBoardHandle.SetCustomizeData != null)
            {
                RankBoardHandle.SetCustomizeData(this, infoData);
            }
        }
        else if (data is WBPlayerInfoData)
        {
            WBPlayerInfoData infoData = (WBPlayerInfoData)data;
            RankValueLabel.text = infoData.Rank.ToString();
            NameLabel.text = infoData.Nickname;
            if (RankBoardHandle.SetWorldBossCustomizeData != null)
            {
                RankBoardHandle.SetWorldBossCustomizeData(this, infoData);
            }
        }
    }

    /// <summary>
    /// Shows the sort type's value under its key; a highlighted row is marked.
    /// </summary>
    public void SetCustomizeData(string value, string key, bool isHighlighted)
    {
        InfoValueLabel.text = value;
        InfoKeyLabel.text = key;
        HighlightGameObject.SetActive(isHighlighted);
    }
}
