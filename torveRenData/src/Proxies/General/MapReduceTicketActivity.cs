/*
 * Maps one result of a MongoDB map-reduce over ticket activity: the key sits in _id, and the
 * reduced value holds a user id and that user's ticket comments.
 */
using System.Collections.Generic;

using _torveRen.Common.Domain;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Data.Proxies.General;

public class MapReduceTicketActivity
{
    [BsonElement("_id")]
    public ObjectId Id;
    [BsonElement("value")]
    public TicketActivityData Activity;
}

public class TicketActivityData
{
    [BsonElement("UserId")]
    public ObjectId UserId;
    [BsonElement("Activity")]
    public List<TicketCommentData> Activity { get; set; }
}
