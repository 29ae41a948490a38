using System;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// Marks a field of a sync entity as a prop, synced under the byte ID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EntityPropAttribute : Attribute
    {
        public byte ID { get; set; }
    }
}
