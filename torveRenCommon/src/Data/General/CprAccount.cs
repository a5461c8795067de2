/*
 * Holds an account's numeric id, username, password, server and port.
 */
namespace _torveRen.Common.Data.General
{
    public class CprAccount
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
    }
}
