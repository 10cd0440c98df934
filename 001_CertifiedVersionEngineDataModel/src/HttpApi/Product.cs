/*
 * Product document pairing a required name and client id with the inherited id, dates, revision
 * and parent id.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace CertifiedVersionEngine.DataModel.HttpApi
{
    public class Product : Document
    {
        [JsonProperty(PropertyName = "name")]
        [Required]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "clientId")]
        [Required]
        public string ClientId { get; set; }
    }
}
