/*
 * Converts objects to and from JSON with Json.NET, choosing settings by target. Api uses
 * camel-case names, Cache uses every instance member, and anything else uses library defaults.
 * Deserialize always uses default settings, so neither custom resolver is applied when reading
 * back.
 */
using System.Reflection;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UtilsLib.Core
{
    public static class Serialization
    {
        /// <summary>
        /// Works as an extension method on any value. An enum value outside the defined members
        /// falls to the default branch.
        /// </summary>
        public static string Serialize<T>(this T data, SerializationTargets target = SerializationTargets.Default)
        {
            switch (target)
            {
                case SerializationTargets.Api:
                    return JsonConvert.SerializeObject(data, new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
                case SerializationTargets.Cache:
                    return JsonConvert.SerializeObject(data, new JsonSerializerSettings
                    {
                        ContractResolver = new CacheContractResolver()
                    });
                case SerializationTargets.Default:
                default:
                    return JsonConvert.SerializeObject(data);
            }
        }

        public static T Deserialize<T>(string serializedData)
        {
            return JsonConvert.DeserializeObject<T>(serializedData);
        }

        public class CacheContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Replaces the default public-only member list with every public and non-public
            /// instance property and field.
            /// </summary>
            protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(
                System.Type type,
                MemberSerialization memberSerialization)
            {
                System.Collections.Generic.List<JsonProperty> properties =
                    type.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                        .Select(p => CreateProperty(p, memberSerialization))
                        .Union(type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                                   .Select(f => CreateProperty(f, memberSerialization))).ToList();

                // Setting both flags lets private or read-only members be written out, and set
                // again by a serializer that uses this resolver.
                properties.ForEach(p =>
                {
                    p.Writable = true;
                    p.Readable = true;
                });

                return properties;
            }
        }

        public enum SerializationTargets
        {
            Api,
            Cache,
            Default
        }
    }
}
