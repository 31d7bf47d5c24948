// Stand-in for fastJSON's JSON: hands on to Newtonsoft.Json with fastJSON's conventions.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace fastJSON
{
    public sealed class JSONParameters
    {
        public bool EnableAnonymousTypes = false;
        public bool UseExtensions = true;
    }

    public static class JSON
    {
        /// <summary>
        /// ToJSON and ToObject never read Parameters, so UseExtensions and EnableAnonymousTypes
        /// change nothing in this stub, while fastJSON's own serializer honours them, writing type
        /// metadata into the JSON when UseExtensions is on.
        /// </summary>
        public static JSONParameters Parameters = new JSONParameters();

        static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsAndPropertiesResolver(),
            Converters = { new StringEnumConverter(), new PlainObjectConverter() },
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj, _settings);
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        sealed class FieldsAndPropertiesResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    p.Ignored = true;
                }
                return p;
            }
        }

        sealed class PlainObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(object);
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return ReadValue(reader);
            }

            static object ReadValue(JsonReader reader)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                        var dict = new Dictionary<string, object>();
                        while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                        {
                            string key = (string)reader.Value;
                            reader.Read();
                            dict[key] = ReadValue(reader);
                        }
                        return dict;
                    case JsonToken.StartArray:
                        var list = new List<object>();
                        while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                        {
                            list.Add(ReadValue(reader));
                        }
                        return list;
                    case JsonToken.Integer:
                        return Convert.ToInt64(reader.Value);
                    case JsonToken.Float:
                        return Convert.ToDouble(reader.Value);
                    default:
                        return reader.Value;
                }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
