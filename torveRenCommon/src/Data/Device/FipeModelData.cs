/*
 * One FIPE model entry, holding only an id and a name.
 */
namespace _torveRen.Common.Data.Device
{
    public class FipeModelData
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
