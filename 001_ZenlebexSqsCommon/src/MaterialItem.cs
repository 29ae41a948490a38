/*
 * Holds a material item's ID and type copied from ItemInfoData; ResetItem overwrites both so an
 * instance can be reused.
 */
namespace Zenlebex.Sqs.Common
{
	public class MaterialItem
	{
		public ulong ItemID { get; private set; }
		public uint ItemTypeID { get; private set; }

		public MaterialItem(ItemInfoData data)
		{
			this.ItemID = data.ItemID;
			this.ItemTypeID = data.ItemTypeID;
		}

		public void ResetItem(ItemInfoData data)
		{
			this.ItemID = data.ItemID;
			this.ItemTypeID = data.ItemTypeID;
		}
	}
}
