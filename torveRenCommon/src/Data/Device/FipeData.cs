/*
 * A named FIPE entry with a numeric type and its list of models.
 */
namespace _torveRen.Common.Data.Device
{
    public class FipeData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public List<FipeModelData> Models { get; set; }
    }
}
