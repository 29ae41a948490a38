namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Mall service type.
    /// </summary>
    public enum MallServieceEnum
    {
        /// <summary>
        /// None = 0 keeps the real services at 1 to 9, from Egg to ItemBagSize.
        /// </summary>
        None = 0,
        Egg,                // 寶可夢球
        Energy,             // 體力值
        GamePoint,          // 金幣
        Char,               // 角色
        Equip,              // 道具
        Item,               // 物品
        CharBagSize,        // 角色持有數
        EquipBagSize,       // 裝備持有數
        ItemBagSize,        // 持有物品數
    }
}
