/*
 * Marks a policy as dev or release, serialized through StringEnumConverter as the lowercase
 * EnumMember strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Channel
    {
        [EnumMember(Value = "dev")]
        Dev,
        [EnumMember(Value = "release")]
        Release
    }
}
