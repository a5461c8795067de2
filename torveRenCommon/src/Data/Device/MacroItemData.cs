/*
 * Names one macro entry by numeric code within a named group, with its own Id.
 */
namespace _torveRen.Common.Data.Device
{
    public class MacroItemData
    {
        public string Id { get; set; }
        
        public string GroupName { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
    }
}
