/*
 * Declares storage for Dm1EventDescription entries, inserted as a batch and looked up by event
 * type together with a numeric code.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IDm1EventDescription
    {
        void Insert(List<Dm1EventDescription> events);
        Dm1EventDescription Get(EnumDm1EventType type, int code);
        List<Dm1EventDescription> GetAll();
    }
}
