using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Renrador.Mobile.Core.Swagger
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class MemberInfo 
    {
        [JsonProperty("memberType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]  
        public MemberInfoMemberType? MemberType { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("declaringType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeclaringType { get; set; }

        [JsonProperty("reflectedType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ReflectedType { get; set; }

        [JsonProperty("module", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Module Module { get; set; }

        [JsonProperty("customAttributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CustomAttributeData> CustomAttributes { get; set; }

        [JsonProperty("metadataToken", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? MetadataToken { get; set; }

        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static MemberInfo FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<MemberInfo>(data);
        }
    
    }
}
