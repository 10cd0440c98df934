/*
 * Creates and releases named mutexes, and checks by mutex id whether the triggering app is
 * running.
 */
namespace CertifiedVersionEngine.Mutex
{
    public interface IMutexHandler
    {
        bool TriggeringAppRunning(string mutexId);
        System.Threading.Mutex CreateMutex(string mutexId);
        void ReleaseMutex(System.Threading.Mutex mutex);
    }
}
