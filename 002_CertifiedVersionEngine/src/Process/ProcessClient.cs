/*
 * Creates a Process configured with the given start info without starting it; starting and
 * disposing it are left to the caller.
 */
using System.Diagnostics;

namespace CertifiedVersionEngine.Process
{ 
    public class ProcessClient : IProcessClient
    {
        public System.Diagnostics.Process Setup(ProcessStartInfo processStartInfo)
        {
            var process = new System.Diagnostics.Process
            {
                StartInfo = processStartInfo
            };

            return process;
        }
    }
}
