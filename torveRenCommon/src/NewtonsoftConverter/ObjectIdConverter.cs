using MongoDB.Bson;
using Newtonsoft.Json;

namespace _torveRen.Common.NewtonsoftConverter;

/// <summary>
/// Writes an ObjectId (or ObjectId?) as its 24-hex string and reads it back; null and an empty
/// string read as null (or ObjectId.Empty where the property is not nullable).
/// </summary>
public class ObjectIdConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ObjectId) || objectType == typeof(ObjectId?);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var text = reader.TokenType == JsonToken.Null ? null : reader.Value?.ToString();

        if (string.IsNullOrEmpty(text))
            return objectType == typeof(ObjectId) ? ObjectId.Empty : null;

        return ObjectId.Parse(text);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is ObjectId id)
            writer.WriteValue(id.ToString());
        else
            writer.WriteNull();
    }
}
