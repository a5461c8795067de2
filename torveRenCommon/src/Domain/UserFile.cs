/*
 * Metadata for a file owned by a user, pointing to the stored file through ID_File. It keeps the
 * name, extension, size, type, optional annotation, position, text and invoice number. Content,
 * User and Bills are held in memory only and are never written to the document. File and
 * SizeFormatted both render Size through Text.Text.FormatBytes, and LocalCreationTime converts
 * CreationTime with DateTimeUtil.ToLocal to the E_SOUTH_AMERICA_STANDARD_TIME zone for display.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.IO;

namespace _torveRen.Common.Domain
{
    public class UserFile
    {
        [BsonId]
        public ObjectId ID { get; set; }
        [BsonIgnore]
        public string ID_String => ID.ToString();
        [BsonRequired]
        public ObjectId ID_User { get; set; }
        [BsonRequired]
        public ObjectId ID_File { get; set; }
        /// <summary>
        /// Combines the name, the extension in parentheses and the formatted size. For example,
        /// Name "report" and Extension "pdf" give "report (pdf) - " followed by the FormatBytes
        /// output.
        /// </summary>
        [BsonIgnore]
        public string File => $"{this.Name} ({this.Extension}) - {Text.Text.FormatBytes(this.Size)}";
            
        public string Name { get; set; }
        public string Extension { get; set; }
        /// <summary>
        /// Size is held in bytes as an int, so files larger than int.MaxValue bytes cannot be
        /// represented.
        /// </summary>
        public int Size { get; set; }
        [BsonIgnoreIfNull]
        public int Type { get; set; }
        [BsonIgnore]
        public string SizeFormatted => Text.Text.FormatBytes(this.Size);
        public DateTime CreationTime { get; set; }
        [BsonIgnore]
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
        [BsonIgnore]
        public Stream Content { get; set; }
        [BsonIgnoreIfNull]
        public string Annotation { get; set; }
        [BsonIgnoreIfNull]
        public LatLngData Position { get; set; }
        [BsonIgnoreIfNull]
        public string NakedText { get; set; }
        [BsonIgnoreIfNull]
        public string InvoiceNumber { get; set; }
        [BsonIgnore]
        public User User { get; set; }        
        [BsonIgnore]
        public List<Bill> Bills { get; set; }

    }
}
