/*
 * Treats two submitted events as equal when their DeviceGpsId values match and ignores every other
 * field, so a HashSet or Distinct using it keeps one event per position.
 */
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Comparador de posicao, utilizado para remover duplocados
    /// </summary>
    public class DeviceGpsSubmittedEventComparer : EqualityComparer<DeviceGpsSubmittedEvent>
    {
        public override bool Equals(DeviceGpsSubmittedEvent x, DeviceGpsSubmittedEvent y)
        {
            // Two nulls compare equal, and one null never matches.
            return x?.DeviceGpsId == y?.DeviceGpsId;
        }
        public override int GetHashCode(DeviceGpsSubmittedEvent x)
        {
            if (x == null) return 0;
            return x.DeviceGpsId.GetHashCode();
        }
    }
}
