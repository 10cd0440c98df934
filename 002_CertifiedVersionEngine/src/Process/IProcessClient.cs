/*
 * Returns a Process for the given start info; FileSystemClient starts it and waits for it to exit.
 */
using System.Diagnostics;

namespace CertifiedVersionEngine.Process
{
    public interface IProcessClient
    {
        System.Diagnostics.Process Setup(ProcessStartInfo processStartInfo);
    }
}
