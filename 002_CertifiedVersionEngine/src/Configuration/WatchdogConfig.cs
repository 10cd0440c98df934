namespace CertifiedVersionEngine.Configuration
{
    public static class WatchdogConfig
    {
        /// <summary>
        /// Units are not stated here; the consumer defines them.
        /// </summary>
        public const int TriggeringAppMutexCheckInterval = 3;
    }
}
