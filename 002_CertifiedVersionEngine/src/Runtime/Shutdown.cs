/*
 * Ends the process with the given exit code, through an interface that other code can replace.
 */
using System;

namespace CertifiedVersionEngine.Runtime
{
    public class Shutdown: IShutdown
    {
        public void Exit(int exitCode)
        {
            Environment.Exit(exitCode);
        }
    }
}
