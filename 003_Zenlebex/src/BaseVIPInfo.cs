/*
 * Read-only holder for one VIP benefit line: its title, the gift amount text and its unit.
 */
using UnityEngine;

public class BaseVIPInfo {
    public BaseVIPInfo(string title, string giftInfo, string unit) {
        InfoTitle = title;
        GiftCount = giftInfo;
        GiftUnit = unit;
    }

    public string InfoTitle { get; private set; }
    public string GiftCount { get; private set; }
    public string GiftUnit { get; private set; }
}
