/*
 * Uses named system mutexes to tell whether another process holds a given lock, and to take and
 * release the engine's own lock. Each acquire attempt waits at most 100 ms.
 */
using Serilog;

namespace CertifiedVersionEngine.Mutex
{
    public class MutexHandler : IMutexHandler
    {
        /// <summary>
        /// Returns true when the named mutex cannot be acquired within 100 ms, which means some
        /// other owner holds it. Otherwise the mutex is taken, released right away, and the method
        /// returns false.
        /// </summary>
        public bool TriggeringAppRunning(string mutexId)
        {
            using (var mutex = new System.Threading.Mutex(false, mutexId))
            {
                try
                {
                    if (!mutex.WaitOne(100))
                    {
                        return true;
                    }

                    Log.Debug($"Mutex '{mutexId}' has been released.");

                    mutex.ReleaseMutex();
                }
                catch (System.Threading.AbandonedMutexException)
                {
                    mutex.ReleaseMutex();
                }

                return false;
            }
        }

        /// <summary>
        /// Returns a mutex that this thread owns, or null when another owner holds it. The caller
        /// must keep the returned mutex, release it and dispose it.
        /// </summary>
        public System.Threading.Mutex CreateMutex(string mutexId)
        {
            var mutex = new System.Threading.Mutex(false, mutexId);
            // If the mutex is not acquired, it is disposed here because the caller never receives
            // it.
            if (!mutex.WaitOne(100))
            {
                mutex.Dispose();
                return null;
            }

            return mutex;
        }

        public void ReleaseMutex(System.Threading.Mutex mutex)
        {
            try
            {
                mutex.ReleaseMutex();
            }
            catch (System.ApplicationException)
            {
                Log.Debug("Mutex not locked.");
            }
        }
    }
}
