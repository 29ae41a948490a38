/*
 * Serializes one friend entry as its flat fields followed by the friend's character, which goes in
 * as a nested block so each entry can carry a whole CharInfoData.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One entry of the friend list: the friend's state, ratings, times and lead character.
    /// </summary>
    public struct FriendInfoData : ICustomSerialize<FriendInfoData>
    {
        public UInt64 FriendID;
        public string Nickname;
        public bool IsFromFriend;
        public bool IsAccepted;
        public DateTime LastAssistTime;
        public DateTime LastPresentTime;
        public UInt32 PVPRank;
        public UInt32 PvPRating;
        public Int32 WBRating;
        public CharInfoData CharData;

        public void Serialize(FriendInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref FriendInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.FriendID = b.GetUInt64();
            dest.Nickname = b.GetString();
            dest.IsFromFriend = b.GetBool();
            dest.IsAccepted = b.GetBool();
            dest.LastAssistTime = b.GetDateTime();
            dest.LastPresentTime = b.GetDateTime();
            dest.PVPRank = b.GetUInt32();
            dest.PvPRating = b.GetUInt32();
            dest.WBRating = b.GetInt32();
            // GetData reads the block's Int32 byte count and hands exactly those bytes to
            // CharInfoData.Deserialize. The nested reader starts at its own offset 0 and never
            // reads into bytes outside its block.
            dest.CharData = b.GetData<CharInfoData>();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            // PutData length-prefixes the nested bytes, so on the reading side it has to pair with
            // GetData, not with plain field reads.
            return b.Put(FriendID).Put(Nickname).Put(IsFromFriend).Put(IsAccepted)
                .Put(LastAssistTime).Put(LastPresentTime).Put(PVPRank).Put(PvPRating).Put(WBRating)
                .PutData(CharData);
        }
    }
}
