using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Renrador.Mobile.Core.Swagger
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class ParameterInfo 
    {
        [JsonProperty("attributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]  
        public ParameterInfoAttributes? Attributes { get; set; }

        [JsonProperty("member", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public MemberInfo Member { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("parameterType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ParameterType { get; set; }

        [JsonProperty("position", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? Position { get; set; }

        [JsonProperty("isIn", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsIn { get; set; }

        [JsonProperty("isLcid", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsLcid { get; set; }

        [JsonProperty("isOptional", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsOptional { get; set; }

        [JsonProperty("isOut", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsOut { get; set; }

        [JsonProperty("isRetval", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsRetval { get; set; }

        [JsonProperty("defaultValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object DefaultValue { get; set; }

        [JsonProperty("rawDefaultValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object RawDefaultValue { get; set; }

        [JsonProperty("hasDefaultValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasDefaultValue { get; set; }

        [JsonProperty("customAttributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CustomAttributeData> CustomAttributes { get; set; }

        [JsonProperty("metadataToken", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? MetadataToken { get; set; }

        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static ParameterInfo FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ParameterInfo>(data);
        }
    
    }
}
