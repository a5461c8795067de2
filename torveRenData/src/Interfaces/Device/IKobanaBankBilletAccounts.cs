/*
 * Declares inserting and listing bank billet account records, plus a call that takes a billet and
 * returns a plain object. Callers of that last call must cast its result.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface IKobanaBankBilletAccounts
{
    void Insert(KobanaBankBilletAccounts bankBillets);

    List<KobanaBankBilletAccounts> GetAll();
    object NewKobanaBillet(KobanaBillet kobanaBillet);
}
