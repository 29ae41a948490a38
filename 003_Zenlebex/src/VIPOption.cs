/*
 * Holds the VIPAttributeData row for one VIP level and exposes its permission flags and bonuses.
 * SetVIPLevel swaps the row in place, so every property reflects the new level immediately.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

public class VIPOption
{
  #region 權限
  /// <summary>
  /// 是否可以無視pvp CD時間
  /// </summary>
  public bool CanPVPCDReset { get { return _vipAttribute.PVPCDReset; } }
  /// <summary>
  /// 是否可以無限掃蕩
  /// </summary>
  public bool CanInfinityAuto { get { return _vipAttribute.InfinityAuto; } }
  /// <summary>
  /// 是否可以快速通關
  /// </summary>
  public bool CanQuickClear { get { return _vipAttribute.QuickClear; } }
  /// <summary>
  /// 等級加金幣獎勵
  /// </summary>
  public float LevelGoldBonus { get { return _vipAttribute.LevelGoldBonus / 10000.0f; } }
  /// <summary>
  /// 副本CD減免
  /// </summary>
  public float FCDTimeDown { get { return _vipAttribute.FCDTimeDown / 10000.0f; } }

  #endregion

  /// <summary>
  /// Bonus values in the row are scaled by 10000 and divided on read, so a stored 2500 reads as
  /// 0.25.
  /// </summary>
  private VIPAttributeData _vipAttribute;

  public VIPOption(int vipLevel)
  {
    _vipAttribute = BaseData<int, VIPAttributeData>.Data[vipLevel];
  }

  public void SetVIPLevel(int vipLevel)
  {
    _vipAttribute = BaseData<int, VIPAttributeData>.Data[vipLevel];
  }
}
