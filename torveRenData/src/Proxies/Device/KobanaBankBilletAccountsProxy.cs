/*
 * Saves and lists bank billet account documents kept in MongoDB, and every read uses an empty
 * filter so all stored documents come back.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Gateway;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device;

public class KobanaBankBilletAccountsProxy : MongoBaseNew<KobanaBankBilletAccounts>, IKobanaBankBilletAccounts
{
    public KobanaBankBilletAccountsProxy() : base(true, true, true, true, false) { }

    public void Insert(KobanaBankBilletAccounts bankBillets)
    {
        MongoInsert(bankBillets);
    }

    public List<KobanaBankBilletAccounts> GetAll()
    {
        return MongoList(mongoFilter.Empty, null).ToList();
    }

    public object NewKobanaBillet(KobanaBillet kobanaBillet)
    {
        Kobana kobana = new Kobana();

        kobana.GetBankBilletAccounts();

        // Returns the stored account documents, the same set GetAll gives, after the gateway call.
        return MongoList(mongoFilter.Empty, null).ToList();
    }
}
