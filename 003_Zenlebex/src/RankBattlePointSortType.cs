using Zenlebex.Sqs.Common;

/// <summary>
/// Rank board sort button: orders by the troop's battle point.
/// </summary>
public class RankBattlePointSortType : RankPvPSortType
{
    protected override PvPSortEnum SortType { get { return PvPSortEnum.BattlePoint; } }

    protected override uint InfoKeyID { get { return 3415; } }

    protected override uint GetValue(PvPInfoData infoData)
    {
        return infoData.BattlePoint;
    }
}
