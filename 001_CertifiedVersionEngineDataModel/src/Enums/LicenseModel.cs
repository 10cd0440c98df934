/*
 * Licensing models a procedure can target; PolicyFailAction treats Any as a wildcard matching
 * whichever model it was built with, and JSON writes it as "any".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LicenseModel
    {
        [EnumMember(Value = "any")]
        Any,
        [EnumMember(Value = "subscription")]
        Subscription,
        [EnumMember(Value = "questKey")]
        QuestKey,
        [EnumMember(Value = "licenseValidator")]
        LicenseValidator
    }
}
