using System;
using System.Collections.Generic;

namespace CertifiedVersionEngine.Client.UsageData
{
    /// <summary>
    /// Reports feature usage and exceptions; an enter event returns the token its exit event takes.
    /// </summary>
    public interface IUsageDataService
    {
        Guid FeatureEnterEvent(Feature feature, Dictionary<string, string> customProperties = null);
        void FeatureExitEvent(Guid featureToken, Feature feature, Dictionary<string, string> customProperties = null);
        void DotNetExceptionEvent(Exception exception, Dictionary<string, string> customProperties = null);
    }
}
