/*
 * Records one notice sent about a license: when it was sent, its subject and the channel used.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DeviceLicensesNotifyHistory
{
    public DateTime? When { get; set; }

    public string? Subject { get; set; }

    public EnumChannel Channel { get; set; }

    [BsonIgnore]
    public string ChannelName
    {
        get
        {
            // Only EMAIL and PUSH have labels; any other channel value makes this getter throw.
            switch (Channel)
            {
                case EnumChannel.EMAIL:
                    return "E-mail";
                case EnumChannel.PUSH:
                    return "Push";
                default:
                    throw new Exception("EnumChanel not found: " + Channel.ToString());
            }
        }
    }

}
