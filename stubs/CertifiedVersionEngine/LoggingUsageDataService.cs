// Stand-in for the usage-data back end, which can't be had here: each event is written to the
// Serilog log and nothing is sent.
using System;
using System.Collections.Generic;
using CertifiedVersionEngine.Client.UsageData;
using Serilog;

namespace CertifiedVersionEngine.Stubs
{
    public class LoggingUsageDataService : IUsageDataService
    {
        public Guid FeatureEnterEvent(Feature feature, Dictionary<string, string> customProperties = null)
        {
            var featureToken = Guid.NewGuid();
            Log.Debug("Usage data: enter {Feature} {FeatureToken} {@CustomProperties}", feature, featureToken, customProperties);
            return featureToken;
        }

        public void FeatureExitEvent(Guid featureToken, Feature feature, Dictionary<string, string> customProperties = null)
        {
            Log.Debug("Usage data: exit {Feature} {FeatureToken} {@CustomProperties}", feature, featureToken, customProperties);
        }

        public void DotNetExceptionEvent(Exception exception, Dictionary<string, string> customProperties = null)
        {
            Log.Debug("Usage data: exception {ExceptionType}: {ExceptionMessage} {@CustomProperties}", exception.GetType().Name, exception.Message, customProperties);
        }
    }
}
