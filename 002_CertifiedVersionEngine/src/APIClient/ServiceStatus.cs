/*
 * Holds when the current run of API errors began; default(DateTime) means there is none.
 */
using System;

namespace CertifiedVersionEngine.APIClient
{
    public class ServiceStatus
    {
        public DateTime ErrorsPersistSinceTimeStamp { get; set; }
    }
}
