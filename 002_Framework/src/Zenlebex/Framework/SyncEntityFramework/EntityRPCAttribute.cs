using System;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// Marks a method of a sync entity as the handler of the RPCs sent under the int ID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EntityRPCAttribute : Attribute
    {
        public int ID { get; set; }
    }
}
