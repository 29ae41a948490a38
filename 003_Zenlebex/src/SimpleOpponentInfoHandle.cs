using UnityEngine;

/// <summary>
/// One PvP opponent slot of the arena: photo, name, rank, battle point and challenge button. Clicks
/// are wired by PVPMainFunctionHandle.
/// </summary>
public class SimpleOpponentInfoHandle : MonoBehaviour
{
    public GameObject PhotoSpriteGameObject;
    public GameObject ChallengeButtonGameObject;
    public UILabel NameLabel;
    public UILabel RankValueLabel;
    public UILabel BattlePointValueLabel;

    public void SetData(string nickname, uint ranking, uint battlePoint)
    {
        NameLabel.text = nickname;
        RankValueLabel.text = ranking.ToString();
        BattlePointValueLabel.text = battlePoint.ToString();
    }

    public void SetChallengeButtonVisible(bool isVisible)
    {
        ChallengeButtonGameObject.SetActive(isVisible);
    }
}
