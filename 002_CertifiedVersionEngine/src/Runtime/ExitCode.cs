/*
 * Process exit codes; Ok, the only member, has the value 0.
 */
namespace CertifiedVersionEngine.Runtime
{
    public enum ExitCode
    {
        Ok
    }
}
