using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Renrador.Mobile.Core.Swagger
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class CustomAttributeNamedArgument 
    {
        [JsonProperty("memberInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public MemberInfo MemberInfo { get; set; }

        [JsonProperty("typedValue", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public CustomAttributeTypedArgument TypedValue { get; set; }

        [JsonProperty("memberName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string MemberName { get; set; }

        [JsonProperty("isField", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsField { get; set; }

        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static CustomAttributeNamedArgument FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CustomAttributeNamedArgument>(data);
        }
    
    }
}
