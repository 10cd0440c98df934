/*
 * Lists the outcomes a policy check can report; JSON carries the lowercase EnumMember strings such
 * as "allow" instead of numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Action
    {
        [EnumMember(Value = "allow")]
        Allow,
        [EnumMember(Value = "warn")]
        Warn,
        [EnumMember(Value = "block")]
        Block,
        [EnumMember(Value = "notActionable")]
        NotActionable
    }
}
