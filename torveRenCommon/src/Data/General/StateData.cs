/*
 * A state with an id, name, code and its list of cities.
 */
using System.Collections.Generic;

namespace _torveRen.Common.Data.General
{
    public class StateData
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public List<CityData> Cities { get; set; }
    }
}
