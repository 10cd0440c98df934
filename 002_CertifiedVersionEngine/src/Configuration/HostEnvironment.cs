/*
 * Names the running environment from DBT_CVE_ENVIRONMENT and falls back to Production when the
 * variable is unset.
 */
using System;

namespace CertifiedVersionEngine.Configuration
{
    public static class HostEnvironment
    {
        public const string DEV_ENVIRONMENT_TEXT = "Development";
        public const string DEFAULT_ENVIRONMENT_TEXT = "Production";

        /// <summary>
        /// Ordinal, case-sensitive substring match: 'Development' and 'LocalDevelopment' match,
        /// 'development' does not.
        /// </summary>
        public static bool IsDevelopmentEnvironment() => GetEnvironmentName().Contains(DEV_ENVIRONMENT_TEXT);

        public static string GetEnvironmentName() =>
            Environment.GetEnvironmentVariable("DBT_CVE_ENVIRONMENT") ?? DEFAULT_ENVIRONMENT_TEXT;
    }
}
