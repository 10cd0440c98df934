/*
 * Sends GET requests through a named HttpClient from the factory and streams the body of a
 * successful response into a local file. SendAndReceiveAsync is the single send path. It reports
 * each success, and each failure it catches, to the IServiceStatusMonitor, so that monitor tracks
 * how long errors have persisted. DownloadAsync owns the request, the response and both streams,
 * and disposes them when the download ends or fails.
 */
using Serilog;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace CertifiedVersionEngine.APIClient
{
    public class ApiClient : IApiClient
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IServiceStatusMonitor _serviceStatusReporter;

        /// <summary>
        /// Resolved anew on each access; the factory supplies whatever client is configured under
        /// the name 'apiClient'.
        /// </summary>
        private HttpClient HttpClient => _httpClientFactory.CreateClient("apiClient");

        public ApiClient(IHttpClientFactory httpClientFactory, IServiceStatusMonitor serviceStatusReporter)
        {
            _httpClientFactory = httpClientFactory;
            _serviceStatusReporter = serviceStatusReporter;
        }

        internal async Task<HttpResponseMessage> SendAndReceiveAsync(HttpRequestMessage request)
        {
            HttpResponseMessage response = null;
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive and leaves the body
                // unread, so DownloadAsync can stream it to disk instead of buffering it in
                // memory.
                response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                // A non-success status throws HttpRequestException here, which the filter below
                // catches so the monitor records an error.
                response.EnsureSuccessStatusCode();
                _serviceStatusReporter.ServiceOk();
                return response;
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is NotSupportedException)
            {
                // A failed status's response is not handed on, so it is disposed here.
                response?.Dispose();
                Log.Debug(e.Message);
                _serviceStatusReporter.ServiceError();
                throw;
            }
        }
        public async Task DownloadAsync(string query, string downloadFileName, CancellationToken stoppingToken = default(CancellationToken))
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, query);
            request.Headers.Add("Accept", "application/vnd.ms-cab-compressed");
            using var response = await SendAndReceiveAsync(request);
            await using var contentStream = await response.Content.ReadAsStreamAsync(stoppingToken);

            try
            { 
                // FileMode.Create truncates an existing file of the same name.
                await using var fileStream = File.Open(downloadFileName, FileMode.Create);
                try
                {
                    // Cancellation surfaces as OperationCanceledException, which is not an
                    // IOException, so after logging it passes straight through the outer handler.
                    await contentStream.CopyToAsync(fileStream, stoppingToken);
                }
                catch (OperationCanceledException e)
                {
                    Log.Debug(e.Message);
                    throw;
                }
            }
            catch (IOException e)
            {
                Log.Debug(e.Message);
                throw;
            }
        }
    }
}
