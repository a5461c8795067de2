/*
 * Declares storage of MessageType records with a title and message text, each tagged with an
 * EnumMessageSystemType and listed in full or by that type.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IMessageType
    {
        MessageType Add(string userId, string title, string message, EnumMessageSystemType messageType);
        void Delete(string messageId);
        MessageType Get(string messageId);
        List<MessageType> GetAll();
        List<MessageType> GetAll(EnumMessageSystemType type);
    }
}
