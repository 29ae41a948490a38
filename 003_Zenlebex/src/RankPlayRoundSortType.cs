using Zenlebex.Sqs.Common;

/// <summary>
/// Rank board sort button: orders by rounds played.
/// </summary>
public class RankPlayRoundSortType : RankPvPSortType
{
    protected override PvPSortEnum SortType { get { return PvPSortEnum.CountPlay; } }

    protected override uint InfoKeyID { get { return 3417; } }

    protected override uint GetValue(PvPInfoData infoData)
    {
        return infoData.CountPlay;
    }
}
