/*
 * Holds an equipment record copied from EquipInfoData. ResetItem reloads all three fields so an
 * instance can be reused, and SetOwner reassigns only the owning character ID.
 */
namespace Zenlebex.Sqs.Common
{
	public class EquipItem
	{
		public ulong EquipID { get; private set; }
		public uint EquipTypeID { get; private set; }
		public ulong OwnerCharID { get; private set; }

		public EquipItem(EquipInfoData data)
		{
			this.EquipID = data.EquipID;
			this.EquipTypeID = data.EquipTypeID;
			this.OwnerCharID = data.OwnerCharID;
		}

		public void SetOwner(ulong owner)
		{
			this.OwnerCharID = owner;
		}

		public void ResetItem(EquipInfoData data)
		{
			this.EquipID = data.EquipID;
			this.EquipTypeID = data.EquipTypeID;
			this.OwnerCharID = data.OwnerCharID;
		}
	}
}
