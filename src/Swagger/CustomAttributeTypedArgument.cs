using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Renrador.Mobile.Core.Swagger
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class CustomAttributeTypedArgument 
    {
        [JsonProperty("argumentType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ArgumentType { get; set; }

        [JsonProperty("value", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object Value { get; set; }

        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static CustomAttributeTypedArgument FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CustomAttributeTypedArgument>(data);
        }
    
    }
}
