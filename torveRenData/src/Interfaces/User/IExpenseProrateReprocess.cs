/*
 * Declares storage for ExpenseProrateReprocess entries: bulk insert, deletion by MongoDB ObjectId,
 * and listing by a date.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.User;

public interface IExpenseProrateReprocess
{
    void InsertBulk(List<ExpenseProrateReprocess> expenses);

    void Delete(ObjectId id);
    
    List<ExpenseProrateReprocess> GetAll(DateTime date);
}
