/*
 * Holds one material type ID and its stack count, set only through the constructor or ResetItem,
 * which overwrites both so an instance can be reused.
 */
namespace Zenlebex.Sqs.Common
{
    public class MaterialStackItem
    {
        public int StackCount { get; private set; }

        public uint ItemTypeID { get; private set; }

        public MaterialStackItem(uint itemTypeID, int stackCount)
        {
            this.ItemTypeID = itemTypeID;

            this.StackCount = stackCount;
        }

        public void ResetItem(uint itemTypeID, int stackCount)
        {
            this.ItemTypeID = itemTypeID;

            this.StackCount = stackCount;
        }
    }
}
