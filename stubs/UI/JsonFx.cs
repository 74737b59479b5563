// Stand-in for the JsonFx.Json library (not the library itself): hands on to Newtonsoft.Json.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    // Public fields and settable public properties only; read-only properties are neither read nor written. A list read from
    // JSON replaces the one the constructor made, as JsonFx sets each member to the value it read.
    internal class JsonFxContract : DefaultContractResolver
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new JsonFxContract(),
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new StringEnumConverter() }
        };

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            PropertyInfo pi = member as PropertyInfo;
            if (pi != null && (pi.SetMethod == null || !pi.SetMethod.IsPublic))
                p.Ignored = true;
            return p;
        }
    }

    public partial class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(value, typeof(T));
        }

        public static object Deserialize(string value, Type type)
        {
            return JsonConvert.DeserializeObject(value, type, JsonFxContract.Settings);
        }
    }

    public partial class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxContract.Settings);
        }
    }
}
