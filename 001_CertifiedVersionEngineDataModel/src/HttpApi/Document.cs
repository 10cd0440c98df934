/*
 * Base for HTTP API documents, giving each a string id, optional creation and modified timestamps,
 * a revision counter and a parent id, all named in camelCase for JSON. Policy and Product inherit
 * these defaults.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace CertifiedVersionEngine.DataModel.HttpApi
{
    public abstract class Document
    {
        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        
        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "creationDate")]
        public DateTime? CreationDate { get; set; }
        
        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "modifiedDate")]
        public DateTime? ModifiedDate { get; set; }
        
        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "revision")]
        public uint? Revision { get; set; } 
        
        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "parentId")]
        public string ParentId { get; set; }

        protected Document()
        {
            // A fresh GUID string gives each new instance an id; Json.NET sets properties after
            // construction, so an "id" in the payload replaces it.
            Id = Guid.NewGuid().ToString();
            Revision = 1U;
            ParentId = null;
        }
    }
}
