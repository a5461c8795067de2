/*
 * Stores a string property as a BSON Int32 when the text parses as an int, and otherwise as a BSON
 * string or null. When reading, it accepts stored null, string, Int32 and Int64 values and returns
 * them as text. A round trip turns "007" into Int32 7 and back into "7", so leading zeros are not
 * kept.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using System;
using System.Globalization;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class BsonStringNumericSerializer : SerializerBase<string>
    {
        public override string Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
        {
            var currentType = context.Reader.CurrentBsonType;
            switch (currentType)
            {
                case BsonType.Null:
                    context.Reader.ReadNull();
                    return null;
                case BsonType.String:
                    return context.Reader.ReadString();
                case BsonType.Int32:
                    return context.Reader.ReadInt32().ToString(CultureInfo.InvariantCulture);
                case BsonType.Int64:
                    return context.Reader.ReadInt64().ToString(CultureInfo.InvariantCulture);
            }
            // Any other stored type, such as a double or an embedded document, ends reading with
            // this exception.
            throw new BsonSerializationException(string.Format("Custom Cannot deserialize BsonString or BsonInt32 from BsonType {0}", currentType));
        }

        public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, string value)
        {
            if (value == null)
            {
                context.Writer.WriteNull();
                return;
            }

            // Text outside the Int32 range, such as "3000000000", fails the parse and is stored as
            // a string.
            if (int.TryParse(value, out int valueInt))
                context.Writer.WriteInt32(valueInt);
            else
                context.Writer.WriteString(value);
        }
    }
}
