/*
 * Builds the Polly retry policy for HTTP calls: transient failures (HttpRequestException, 5xx and
 * 408) are retried RetryCount times with exponential back-off.
 */
using Polly;
using Polly.Extensions.Http;
using Polly.Retry;
using System;
using System.Net.Http;

namespace CertifiedVersionEngine.APIClient
{
    public static class ApiPolicy
    {
        public static AsyncRetryPolicy<HttpResponseMessage> GetHttpRetryPolicy(ApiPolicyOptions retryPolicyConfig)
        {
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetryAsync(retryPolicyConfig.RetryCount, ComputeDuration);
        }

        private static TimeSpan ComputeDuration(int input)
        {
            // Attempt n waits 2^n seconds plus 0–99 ms of jitter, so attempts 1, 2 and 3 wait
            // about 2, 4 and 8 seconds.
            return TimeSpan.FromSeconds(Math.Pow(2, input)) +
                   TimeSpan.FromMilliseconds(new Random().Next(0, 100));
        }
    }
}
