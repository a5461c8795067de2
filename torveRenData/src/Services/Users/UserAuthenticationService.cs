/*
 * Checks an email and password for a user looked up within the company given at construction, and
 * stores failed attempts and lockouts in the user's password-security data. The result is
 * InvalidCredentials for an unknown email or a wrong password, and LockedOut while a lockout has
 * not yet ended. A correct password gives PasswordExpired if its last change is at least 180 days
 * old, and Success otherwise.
 */
using System;
using _torveRen.Common.Domain;
using _torveRen.Common.Security;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.User;
using _torveRen.Data.Services.Abstraction.Users;

namespace _torveRen.Data.Services.Users
{
    public class UserAuthenticationService : IUserAuthenticationService
    {
        private readonly IUser userProxy;
        private readonly Company company;

        public UserAuthenticationService(Company company, IUser userProxy)
        {
            this.userProxy = userProxy;
            this.company = company;
        }

        public AuthResult TrySignIn(string email, string password)
        {
            var utcNow = DateTimeUtil.UtcNow;

            var user = this.userProxy.GetByEmailForAuthentication(this.company.Id.ToString(), email);
            if (user == null)
            {
                return new AuthResult
                {
                    Code = AuthCode.InvalidCredentials
                };
            }

            // A user with no stored security data gets a new record, which the update calls below
            // save.
            user.PasswordSecurity ??= new PasswordSecurity();

            // An expired lockout is not cleared here; only a correct password clears it.
            if (user.PasswordSecurity.LockoutUntil is not null)
            {
                if (user.PasswordSecurity.LockoutUntil > utcNow)
                {
                    return new AuthResult
                    {
                        Code = AuthCode.LockedOut,
                        LockedOutUntil = user.PasswordSecurity.LockoutUntil,
                        User = user
                    };
                }
            }

            if (Cryptography.Decrypt(user.Password) == password)
            {
                user.PasswordSecurity.FailedAttempts = 0;
                user.PasswordSecurity.LockoutUntil = null;
                this.userProxy.UpdatePasswordSecurity(user.ID.ToString(), user.PasswordSecurity);

                // A missing LastChange counts as DateTime.MinValue, so that user is always
                // reported as expired, after the counters were reset and saved.
                if (utcNow.Subtract(user.PasswordSecurity.LastChange ?? DateTime.MinValue).TotalDays >= 180)
                {
                    return new AuthResult
                    {
                        Code = AuthCode.PasswordExpired,
                        User = user
                    };
                }

                return new AuthResult()
                {
                    Code = AuthCode.Success,
                    User = user
                };
            }

            user.PasswordSecurity.FailedAttempts++;

            // The sixth failure in a row (count going from 5 to 6) sets a five-minute lockout and
            // restarts the count at 0.
            if (user.PasswordSecurity.FailedAttempts > 5)
            {
                user.PasswordSecurity.FailedAttempts = 0;
                user.PasswordSecurity.LockoutUntil = utcNow.AddMinutes(5);
            }

            this.userProxy.UpdatePasswordSecurity(user.ID.ToString(), user.PasswordSecurity);

            return new AuthResult
            {
                Code = AuthCode.InvalidCredentials,
                User = user
            };
        }
    }

    public sealed class AuthResult
    {
        public AuthCode Code { get; set; }
        public DateTime? LockedOutUntil { get; set; }
        public User User { get; set; }
    }
}
