namespace CertifiedVersionEngine.Configuration
{
    public static class WatchdogConfig
    {
        /// <summary>
        /// Seconds between the watchdog's checks of the triggering app's mutex.
        /// </summary>
        public const int TriggeringAppMutexCheckInterval = 3;
    }
}
