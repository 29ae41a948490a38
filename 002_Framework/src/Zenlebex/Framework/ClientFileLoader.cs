/*
 * Returns a TextAsset's bytes, loaded permanently through ResourceManager, as a new MemoryStream;
 * a missing or non-text asset throws NullReferenceException.
 */
using System.IO;
using UnityEngine;

namespace Zenlebex.Framework
{
    /// <summary>
    /// 客户端的配置文件载入实现.
    /// </summary>
    public class ClientFileLoader : IFileLoader
    {
        public Stream GetStream(string filePath) 
        {
            TextAsset t = ResourceManager.GetAsset(filePath, typeof(TextAsset), ResourceStoreType.StoreForPermanent) as TextAsset;
            MemoryStream ms = new MemoryStream(t.bytes);
            return ms;
        }
    }
}
