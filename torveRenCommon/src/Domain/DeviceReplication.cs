using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace _torveRen.Common.Domain;

/// <summary>
/// Sharing of a device from its owner with other users.
/// </summary>
public class DeviceReplication
{
    // Dados de Controle no BD
    [BsonId, JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
    public ObjectId ID { get; set; }

    /// <summary>
    /// Not stored; string form of ID.
    /// </summary>
    [BsonIgnore]
    public string ID_String => this.ID.ToString();

    /// <summary>
    /// Fazem referencia ao dispositivo
    /// </summary>

    [BsonRequired, JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
    public ObjectId ID_Device { get; set; }

    /// <summary>
    /// Fazem referencia ao dono do dispositivo
    /// </summary>
    [BsonRequired, JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
    public ObjectId ID_Owner { get; set; }

    /// <summary>
    /// Required, so a document without this list fails to deserialize; an empty list is still
    /// valid.
    /// </summary>
    [BsonRequired]
    public List<DeviceUserReplication> Users { get; set; }
}

/// <summary>
/// Access one user has to a replicated device.
/// </summary>
public class DeviceUserReplication
{
    [BsonRequired, JsonConverter(typeof(NewtonsoftConverter.ObjectIdConverter))]
    public ObjectId ID_User { get; set; }

    //Faz parte se o usuario pode enviar comandos para o equipamento
    [BsonRequired]
    public bool CanSendCommands { get; set; }

    [BsonRequired]
    public bool IsVerified { get; set; }

    /// <summary>
    /// Not stored; filled in separately after loading.
    /// </summary>
    [BsonIgnore]
    public User User { get; set; }
}
