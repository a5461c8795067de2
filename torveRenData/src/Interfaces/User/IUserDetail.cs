/*
 * Declares UserDetail access with SMS-count operations; WithDrawSms defaults numberSms to 1 and
 * returns a bool.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserDetail
    {
        _torveRen.Common.Domain.UserDetail Get(string userId);
        void Update(string userId, int total);
        void SumUp(string userId, int numberSms);
        bool HasSms(string userId);
        bool WithDrawSms(string userId, int numberSms = 1);

    }
}
