namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// 需自行序列化，比ExitGames.Client.Photon.IPhotonCustomType以bitstream序列化更有效率
    /// EventData不是我們用的class，無法自訂序列化於是改成以上方式
    /// </summary>
    public interface ICustomSerialize<T> where T : struct, ICustomSerialize<T>
    {
        /// <summary>
        /// 將src序列化寫入dest
        /// </summary>
        void Serialize(T src, ref byte[] dest);

        /// <summary>
        /// 將src以反序列化轉換回來，寫入dest
        /// </summary>
        void Deserialize(byte[] src, ref T dest);

        /// <summary>
        /// 每個實體序列化後bytes的大小，注意，container需計算自己的大小
        /// </summary>
        int Size();
    }
}
