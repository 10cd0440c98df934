/*
 * Receives the outcome of each API call, either an error or a success.
 */
namespace CertifiedVersionEngine.APIClient
{
    public interface IServiceStatusMonitor
    {
        void ServiceError();
        void ServiceOk();
    }
}
