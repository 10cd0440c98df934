/*
 * Database client workflow names; with no EnumMember, JSON uses "Oracle" verbatim.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DatabaseClientWorkflow
    {
        Oracle
    }
}
