/*
 * Derives two mutex names from one session id: session 'abc' gives engine 'cve-abc' and triggering
 * app 'abc'.
 */
namespace CertifiedVersionEngine.Configuration
{
    public class RuntimeConfiguration
    {
        public RuntimeConfiguration(string sessionId)
        {
            EngineMutexId = $"cve-{sessionId}";
            TriggeringAppMutexId = sessionId;
        }

        public string EngineMutexId { get; }
        public string TriggeringAppMutexId { get; }
    }
}
