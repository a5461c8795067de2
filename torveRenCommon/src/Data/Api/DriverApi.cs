/*
 * Driver summary for the API: id, code, name and document.
 */
namespace _torveRen.Common.Data.Api
{
    public class DriverApi
    {
        public string Id { get; set; }
        public string Code { get; set; } 
        public string Name { get; set; }
        public string Document { get; set; }
    }
}
