// Stand-in for the LitJson library: JsonMapper hands on to System.Text.Json, mapping public fields and properties as LitJson does.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LitJson
{
	public static class JsonMapper
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Converters = { new AnyConverter() } };

		// Written by the object's own type (callers pass a StoredData subclass as its base).
		public static string ToJson(object obj)
		{
			return obj == null ? "null" : JsonSerializer.Serialize(obj, obj.GetType(), Options);
		}

		public static T ToObject<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, Options);
		}

		// A value typed object comes out as LitJson gives it: string, int (long, double), bool, List<object> or Dictionary<string, object>.
		class AnyConverter : JsonConverter<object>
		{
			public override object Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
			{
				switch (reader.TokenType) {
				case JsonTokenType.String:
					return reader.GetString();
				case JsonTokenType.Number:
					int i;
					long l;
					if (reader.TryGetInt32(out i)) return i;
					if (reader.TryGetInt64(out l)) return l;
					return reader.GetDouble();
				case JsonTokenType.True:
					return true;
				case JsonTokenType.False:
					return false;
				case JsonTokenType.StartArray:
					return JsonSerializer.Deserialize<List<object>>(ref reader, options);
				default:
					return JsonSerializer.Deserialize<Dictionary<string, object>>(ref reader, options);
				}
			}

			public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
			{
				JsonSerializer.Serialize(writer, value, value.GetType(), options);
			}
		}
	}
}
