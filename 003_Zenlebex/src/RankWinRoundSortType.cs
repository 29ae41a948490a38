using Zenlebex.Sqs.Common;

/// <summary>
/// Rank board sort button: orders by wins.
/// </summary>
public class RankWinRoundSortType : RankPvPSortType
{
    protected override PvPSortEnum SortType { get { return PvPSortEnum.CountWins; } }

    protected override uint InfoKeyID { get { return 3416; } }

    protected override uint GetValue(PvPInfoData infoData)
    {
        return infoData.CountWins;
    }
}
