/*
 * LogServer stores one log entry with a serial number, manufacturer and product model codes, and a
 * UTC insertion time. It can also hold optional raw payload bytes and two loosely typed objects.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class LogServer
    {
        [BsonId]
        public ObjectId Id { get; set; }
        
        /// <summary>
        /// The serial number is a string in code but is written through
        /// BsonStringNumericSerializer, so that serializer decides its stored form.
        /// </summary>
        [BsonSerializer(typeof(BsonStringNumericSerializer))]
        [BsonRequired]
        public string SerialNumber { get; set; }

        [BsonRequired]
        public int Manufacturer { get; set; }
        
        [BsonRequired]
        public int ProductModel { get; set; }
        
        [BsonRequired] 
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)] 
        public DateTime InsertionDateTime { get; set; }
        
        [BsonIgnoreIfNull]
        public byte[]? Payload { get; set; }
        
        /// <summary>
        /// Both object-typed members accept any value, and their stored shape depends on the
        /// runtime type assigned.
        /// </summary>
        [BsonIgnoreIfNull]
        public object? MessageObj { get; set; }
        
        [BsonIgnoreIfNull]
        public object? PayloadObj { get; set; }
    }
}
