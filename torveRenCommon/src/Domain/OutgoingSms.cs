/*
 * Represents an SMS stored in MongoDB with its number, text, status, attempt count and timestamps,
 * plus the message id or error returned by AWS. Provider is a public field rather than a property,
 * which is what the suppressed CA1051 warning covers. The MongoDB driver and Newtonsoft.Json map
 * the field like the properties. Display members are marked [BsonIgnore] and derive their values
 * on each read.
 */
using System;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace _torveRen.Common.Domain;

[SuppressMessage("Design", "CA1051:Do not declare visible instance fields", Justification = "Backwards compatibility")]
public class OutgoingSms
{
    [BsonId]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId Id { get; set; }

    [BsonRequired]
    [JsonConverter(typeof(ObjectIdConverter))]
    public ObjectId UserId { get; set; }

    [BsonRequired]
    public String Number { get; set; }

    /// <summary>
    /// A field, not a property. It is omitted from the document while null.
    /// </summary>
    [BsonIgnoreIfNull]
    public String? Provider;

    [BsonRequired]
    public String Message { get; set; }

    /// <summary>
    /// Stored by name, so renaming an EnumSmsStatus member breaks loading of existing documents.
    /// </summary>
    [BsonRequired]
    [BsonRepresentation(BsonType.String)]
    public EnumSmsStatus Status { get; set; }

    [BsonRequired]
    public int Attempts { get; set; }

    /// <summary>
    /// Three statuses get fixed labels. Any other value falls through to
    /// EnumHelper&lt;EnumSmsStatus&gt;.ToString, so a newly added status still yields text without
    /// changing this switch.
    /// </summary>
    [BsonIgnore]
    public String StatusString
    {
        get
        {
            switch (this.Status)
            {
                case EnumSmsStatus.SENT:
                    return "Enviado";
                case EnumSmsStatus.TO_BE_SENT:
                    return "Aguardando envio";
                case EnumSmsStatus.ERROR:
                    return "Erro";
                default:
                    return EnumHelper<EnumSmsStatus>.ToString(this.Status);
            }
        }
    }

    [BsonRequired]
    public Boolean DoCheckCredit { get; set; }

    /// <summary>
    /// Null until AWS returns an id, and omitted from the document while null.
    /// </summary>
    [BsonIgnoreIfNull]
    [Description("Id from AWS")]
    public string? MessageId { get; set; }

    [BsonIgnoreIfNull]
    [Description("Error from AWS")]
    public string? MessageError { get; set; }

    [BsonIgnoreIfNull]
    public bool IsCommandSMS { get; set; }

    /// <summary>
    /// Read back as UTC. LocalUpdateTime below converts it on each access and is never stored.
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime UpdateTime { get; set; }

    [BsonIgnore]
    public DateTime LocalUpdateTime { get { return this.UpdateTime.ToLocal(); } }

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

    [BsonIgnore]
    public DateTime LocalCreationTime { get { return this.CreationTime.ToLocal(); } }
}
