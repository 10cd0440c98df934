/*
 * License types paired with LicenseModel when picking a fail procedure; Any matches every type,
 * and JSON uses camelCase EnumMember strings such as "perpetualOnMaintenance".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LicenseType
    {
        [EnumMember(Value = "any")]
        Any,
        [EnumMember(Value = "term")]
        Term,
        [EnumMember(Value = "perpetualOnMaintenance")]
        PerpetualOnMaintenance,
        [EnumMember(Value = "perpetualOffMaintenance")]
        PerpetualOffMaintenance
    }
}
