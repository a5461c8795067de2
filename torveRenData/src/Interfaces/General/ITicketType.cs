/*
 * Stores ticket types, each with Portuguese and English values, and lists them all.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General;

public interface ITicketType
{
    TicketType Add(string valuePt, string valueEn);
    List<TicketType> GetAll();
}
