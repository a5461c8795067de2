/*
 * Lists sign-in outcomes, with Success as zero and the three failure codes numbered one to three.
 */
namespace _torveRen.Data.Services.Users
{
    public enum AuthCode
    {
        Success = 0,
        InvalidCredentials = 1,
        LockedOut = 2,
        PasswordExpired = 3
    }
}
