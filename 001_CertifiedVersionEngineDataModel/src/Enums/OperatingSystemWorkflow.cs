/*
 * Operating system workflow names; StringEnumConverter writes the member name "Windows" unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OperatingSystemWorkflow
    {
        Windows
    }
}
