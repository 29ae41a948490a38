namespace Zenlebex.Framework
{
    /// <summary>
    /// Hands out the ids of what the standalone mode makes without a server.
    /// </summary>
    public static class StandaloneManager
    {
        private static ulong _lastID;

        /// <summary>
        /// A new id on every read, counting up from 1.
        /// </summary>
        public static ulong NextUlong
        {
            get { return ++_lastID; }
        }
    }
}
