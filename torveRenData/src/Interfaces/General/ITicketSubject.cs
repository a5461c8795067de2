/*
 * Stores ticket subjects under a ticket type id, with Portuguese and English values.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General;

public interface ITicketSubject
{
    TicketSubject Add(string typeId, string valuePt, string valueEn);
    List<TicketSubject> GetAll(string typeId);
}
