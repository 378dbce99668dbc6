using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class OrderWasCancelledException 
    {
        [JsonProperty("message", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }

        [JsonProperty("data", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<string, object> Data { get; set; }

        [JsonProperty("innerException", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object InnerException { get; set; }

        [JsonProperty("targetSite", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public MethodBase TargetSite { get; set; }

        [JsonProperty("stackTrace", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string StackTrace { get; set; }

        [JsonProperty("helpLink", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string HelpLink { get; set; }

        [JsonProperty("source", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Source { get; set; }

        [JsonProperty("hResult", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? HResult { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static OrderWasCancelledException FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<OrderWasCancelledException>(data);
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class MethodBase 
    {
        [JsonProperty("attributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public MethodBaseAttributes? Attributes { get; set; }

        [JsonProperty("methodImplementationFlags", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public MethodBaseMethodImplementationFlags? MethodImplementationFlags { get; set; }

        [JsonProperty("callingConvention", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public MethodBaseCallingConvention? CallingConvention { get; set; }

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

        [JsonProperty("memberType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public MethodBaseMemberType? MemberType { get; set; }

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

        public static MethodBase FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<MethodBase>(data);
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class RuntimeMethodHandle 
    {
        [JsonProperty("value", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public object Value { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static RuntimeMethodHandle FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<RuntimeMethodHandle>(data);
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class Module 
    {
        [JsonProperty("assembly", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Assembly Assembly { get; set; }

        [JsonProperty("fullyQualifiedName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string FullyQualifiedName { get; set; }

        [JsonProperty("name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("mdStreamVersion", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? MdStreamVersion { get; set; }

        [JsonProperty("moduleVersionId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Guid? ModuleVersionId { get; set; }

        [JsonProperty("scopeName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ScopeName { get; set; }

        [JsonProperty("moduleHandle", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ModuleHandle ModuleHandle { get; set; }

        [JsonProperty("customAttributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CustomAttributeData> CustomAttributes { get; set; }

        [JsonProperty("metadataToken", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? MetadataToken { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static Module FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Module>(data);
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class CustomAttributeData 
    {
        [JsonProperty("attributeType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string AttributeType { get; set; }

        [JsonProperty("constructor", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ConstructorInfo Constructor { get; set; }

        [JsonProperty("constructorArguments", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CustomAttributeTypedArgument> ConstructorArguments { get; set; }

        [JsonProperty("namedArguments", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CustomAttributeNamedArgument> NamedArguments { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static CustomAttributeData FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CustomAttributeData>(data);
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class Assembly 
    {
        [JsonProperty("definedTypes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<string> DefinedTypes { get; set; }

        [JsonProperty("exportedTypes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<string> ExportedTypes { get; set; }

        [JsonProperty("codeBase", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string CodeBase { get; set; }

        [JsonProperty("entryPoint", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public MethodInfo EntryPoint { get; set; }

        [JsonProperty("fullName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }

        [JsonProperty("imageRuntimeVersion", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ImageRuntimeVersion { get; set; }

        [JsonProperty("isDynamic", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDynamic { get; set; }

        [JsonProperty("location", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Location { get; set; }

        [JsonProperty("reflectionOnly", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ReflectionOnly { get; set; }

        [JsonProperty("isFullyTrusted", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsFullyTrusted { get; set; }

        [JsonProperty("customAttributes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<CustomAttributeData> CustomAttributes { get; set; }

        [JsonProperty("escapedCodeBase", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string EscapedCodeBase { get; set; }

        [JsonProperty("manifestModule", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Module ManifestModule { get; set; }

        [JsonProperty("modules", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<Module> Modules { get; set; }

        [JsonProperty("globalAssemblyCache", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? GlobalAssemblyCache { get; set; }

        [JsonProperty("hostContext", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public long? HostContext { get; set; }

        [JsonProperty("securityRuleSet", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public AssemblySecurityRuleSet? SecurityRuleSet { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static Assembly FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Assembly>(data);
        }
    
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
    public class ModuleHandle 
    {
        [JsonProperty("mdStreamVersion", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? MdStreamVersion { get; set; }


        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static ModuleHandle FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ModuleHandle>(data);
        }
    
    }

}
