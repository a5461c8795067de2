/*
 * Defines storage for Passenger records with name, document, enrolment, RFID card number, phone
 * and e-mail. Records can be found by id, by RFID or document, or listed for a set of users.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IPassenger
    {
        /// <summary>
        /// Takes both an rfid and a document for one user.
        /// </summary>
        Passenger GetByRfidOrDocument(string userId, string rfid, string document);
        Passenger Get(string passengerId);
        /// <summary>
        /// Takes a list of user ids, even though the parameter name is singular.
        /// </summary>
        List<Passenger> GetAll(List<string> userId);
        void Add(string userId, string name, string document, string enrolment, string rfidCardNumber, string telephone, string email);
        /// <summary>
        /// isActive can be set only here; Add has no such parameter.
        /// </summary>
        void Update(string passengerId, string name, string document, string enrolment, string rfidCardNumber, string telephone, string email, bool isActive);
        void Delete(string passengerId);
    }
}
