/*
 * Contract for downloading a query's response into a named file, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CertifiedVersionEngine.APIClient
{
    public interface IApiClient
    {
        Task DownloadAsync(string query, string downloadFileName, CancellationToken stoppingToken = default(CancellationToken));
    }
}
