/*
 * Exits with a given code; ExitCode.Ok is 0.
 */
namespace CertifiedVersionEngine.Runtime
{
    public interface IShutdown
    {
        void Exit(int exitCode);
    }
}
