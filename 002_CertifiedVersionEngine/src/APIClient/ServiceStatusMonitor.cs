/*
 * Tracks since when API calls have failed without a success in between.
 */
using System;

namespace CertifiedVersionEngine.APIClient
{
    public class ServiceStatusMonitor : IServiceStatusMonitor
    {
        public readonly ServiceStatus ServiceStatus;

        public ServiceStatusMonitor()
        {
            ServiceStatus = new ServiceStatus();
        }

        public void ServiceError()
        {
            // Only the first error of a run stamps the time, so later failures keep the first
            // failure's timestamp.
            if (ServiceStatus.ErrorsPersistSinceTimeStamp != default(DateTime)) return;
            ServiceStatus.ErrorsPersistSinceTimeStamp = DateTime.UtcNow;
        }

        public void ServiceOk()
        {
            if (ServiceStatus.ErrorsPersistSinceTimeStamp == default(DateTime)) return;
            // A success ends the run by resetting the value to its default.
            ServiceStatus.ErrorsPersistSinceTimeStamp = default(DateTime);
        }
    }

}
