using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Renrador.Mobile.Core.Swagger
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class ConstructorInfo 
    {
        [JsonProperty("memberType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]  
        public ConstructorInfoMemberType? MemberType { get; set; }

        [JsonProperty("attributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]  
        public ConstructorInfoAttributes? Attributes { get; set; }

        [JsonProperty("methodImplementationFlags", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]  
        public ConstructorInfoMethodImplementationFlags? MethodImplementationFlags { get; set; }

        [JsonProperty("callingConvention", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]  
        public ConstructorInfoCallingConvention? CallingConvention { get; set; }

        [JsonProperty("isAbstract", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAbstract { get; set; }

        [JsonProperty("isConstructor", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsConstructor { get; set; }

        [JsonProperty("isFinal", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsFinal { get; set; }

        [JsonProperty("isHideBySig", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsHideBySig { get; set; }

        [JsonProperty("isSpecialName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSpecialName { get; set; }

        [JsonProperty("isStatic", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsStatic { get; set; }

        [JsonProperty("isVirtual", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsVirtual { get; set; }

        [JsonProperty("isAssembly", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAssembly { get; set; }

        [JsonProperty("isFamily", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsFamily { get; set; }

        [JsonProperty("isFamilyAndAssembly", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsFamilyAndAssembly { get; set; }

        [JsonProperty("isFamilyOrAssembly", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsFamilyOrAssembly { get; set; }

        [JsonProperty("isPrivate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsPrivate { get; set; }

        [JsonProperty("isPublic", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsPublic { get; set; }

        [JsonProperty("isConstructedGenericMethod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsConstructedGenericMethod { get; set; }

        [JsonProperty("isGenericMethod", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsGenericMethod { get; set; }

        [JsonProperty("isGenericMethodDefinition", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsGenericMethodDefinition { get; set; }

        [JsonProperty("containsGenericParameters", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ContainsGenericParameters { get; set; }

        [JsonProperty("methodHandle", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public RuntimeMethodHandle MethodHandle { get; set; }

        [JsonProperty("isSecurityCritical", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSecurityCritical { get; set; }

        [JsonProperty("isSecuritySafeCritical", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSecuritySafeCritical { get; set; }

        [JsonProperty("isSecurityTransparent", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSecurityTransparent { get; set; }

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

        public static ConstructorInfo FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ConstructorInfo>(data);
        }
    
    }
}
