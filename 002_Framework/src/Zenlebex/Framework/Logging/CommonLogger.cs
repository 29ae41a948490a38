namespace Zenlebex.Framework.Logging
{
    /// <summary>
    /// Static log front shared by the client and the server code. Messages are dropped until a
    /// logger is set with SetLogger.
    /// </summary>
    public static class CommonLogger
    {
        private static ICommonLogger _logger;

        public static void SetLogger(ICommonLogger logger)
        {
            _logger = logger;
        }

        public static void Debug(object message)
        {
            if (_logger != null) _logger.Debug(message);
        }

        public static void Warn(object message)
        {
            if (_logger != null) _logger.Warn(message);
        }

        public static void Error(object message)
        {
            if (_logger != null) _logger.Error(message);
        }
    }
}
