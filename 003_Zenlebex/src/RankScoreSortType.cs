using Zenlebex.Sqs.Common;

/// <summary>
/// Rank board sort button: orders by PvP rating.
/// </summary>
public class RankScoreSortType : RankPvPSortType
{
    protected override PvPSortEnum SortType { get { return PvPSortEnum.Rating; } }

    protected override uint InfoKeyID { get { return 9901; } }

    protected override uint GetValue(PvPInfoData infoData)
    {
        return infoData.Rating;
    }
}
