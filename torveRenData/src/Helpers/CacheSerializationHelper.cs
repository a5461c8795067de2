/*
 * Converts cache values to and from zstd-compressed JSON. SerializeAsync writes the value as UTF-8
 * JSON without a byte-order mark, using a serializer from CreateSerializer, then compresses the
 * bytes. Deserialize decompresses and reads with a serializer the caller passes in, so it needs
 * the same converters to read back what was written.
 */
using _torveRen.Common.NewtonsoftConverter;
using Newtonsoft.Json;
using StackExchange.Redis;
using System.Text;
using ZstdSharp;

namespace _torveRen.Data.Helpers
{
    public static class CacheSerializationHelper
    {
        public static JsonSerializer CreateSerializer()
        {
            // ObjectIdConverter é obrigatório: entidades como Device têm ObjectId no campo raiz ID e falham ao
            // serializar/desserializar sem ele.
            JsonSerializer serializer = new JsonSerializer();
            serializer.Converters.Add(new ObjectIdConverter());
            return serializer;
        }

        public static async Task<byte[]> SerializeAsync<T>(T value)
        {
            byte[] jsonBytes;
            using (MemoryStream stream = new MemoryStream())
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            using (JsonTextWriter json = new JsonTextWriter(writer))
            {
                CreateSerializer().Serialize(json, value);
                // Both flushes are needed before ToArray; otherwise JSON still buffered in the
                // writers would be cut from the output.
                await json.FlushAsync();
                await writer.FlushAsync();
                jsonBytes = stream.ToArray();
            }
            // Level 0 selects zstd's default compression level.
            using (Compressor encoder = new Compressor(0))
            {
                return encoder.Wrap(jsonBytes).ToArray();
            }
        }

        public static T Deserialize<T>(RedisValue value, JsonSerializer serializer)
        {
            // The RedisValue is read as raw bytes; a payload that is not valid zstd makes Unwrap
            // throw, and the exception reaches the caller.
            byte[] jsonBytes = Decompress((byte[])value);
            using (MemoryStream stream = new MemoryStream(jsonBytes))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            using (JsonTextReader json = new JsonTextReader(reader))
            {
                return serializer.Deserialize<T>(json);
            }
        }

        public static byte[] Decompress(byte[] compressedData)
        {
            using (Decompressor decoder = new Decompressor())
            {
                // int.MaxValue as the size limit lets any decompressed size up to the largest
                // array through.
                return decoder.Unwrap(compressedData, int.MaxValue).ToArray();
            }
        }
    }
}
