/*
 * Holds a character record built from CharInfoData. The constructor and ResetItem both copy CharID
 * and CharTypeID, so calling ResetItem with new data lets an existing instance be reused.
 */
namespace Zenlebex.Sqs.Common
{
	public class CharacterItem
	{
		public ulong CharID { get; private set; }
		public uint CharTypeID { get; private set; }
		public ulong TagID { get; private set; }
		public ulong OwnerMemberID { get; private set; }

		public ulong Exp { get; private set; }
		public ulong EnhanceExp { get; private set; }
		public byte AIType { get; private set; }

		public ulong[] EquipIDs { get; private set; }

		public CharacterItem(CharInfoData data)
		{
			this.CharID = data.CharID;
			this.CharTypeID = data.CharTypeID;
		}

		public void ResetItem(CharInfoData data)
		{
			this.CharID = data.CharID;
			this.CharTypeID = data.CharTypeID;
		}
	}
}
