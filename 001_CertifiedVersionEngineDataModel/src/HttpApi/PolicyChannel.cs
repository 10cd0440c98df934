/*
 * Request body setting a channel; nullable, so [Required] rejects a missing value instead of it
 * defaulting to Dev.
 */
using CertifiedVersionEngine.DataModel.Enums;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace CertifiedVersionEngine.DataModel.HttpApi
{
    public class PolicyChannel
    {
        [Required]
        [JsonProperty(PropertyName = "channel")]
        public Channel? Channel { get; set; }
    }
}
