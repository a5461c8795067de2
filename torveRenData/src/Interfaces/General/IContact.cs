/*
 * Declares the contract for contact messages. It adds one with name, email, telephone and message,
 * closes one, reads one, and lists opened or closed ones through Paging.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Criteria;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IContact
    {
        Contact Add(string name, string email, string telephone, string message);
        void Close(string contactId);
        Contact Get(string contactId);
        List<Contact> GetAllOpened(Paging paging);
        List<Contact> GetAllClosed(Paging paging);
    }
}
