/*
 * Item categories numbered from None = -1, so Char is 0 and ContentService, after Last, is 10.
 */
namespace Zenlebex.Sqs.Common
{
    public enum ItemType
    {
        None = -1,
        Char,
        Weapons,
        Armor,
        Necklace,
        Rings,
        Item,
        Materials,
        BuffItem,
        Egg,
        Last,
        ContentService
    }
}
