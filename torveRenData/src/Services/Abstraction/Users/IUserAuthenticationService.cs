/*
 * Declares sign-in by email and password, returning an AuthResult.
 */
using _torveRen.Data.Services.Users;

namespace _torveRen.Data.Services.Abstraction.Users
{
    public interface IUserAuthenticationService
    {
        AuthResult TrySignIn(string email, string password);
    }
}
