/*
 * Defines a latitude/longitude point and a comparer that treats two points as equal when both
 * coordinates match exactly.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
	[Serializable]
	public class DeviceMetricTelemetryPosition
	{
		public double Latitude { get; set; }

		public double Longitude { get; set; }
	}


	[Serializable]
	public class DeviceMetricTelemetryPositionComparer : IEqualityComparer<DeviceMetricTelemetryPosition>
	{
		#region IEqualityComparer<DeviceMetricTelemetryPosition> Members

		/// <summary>
		/// Returns false whenever either argument is null, including when both are null.
		/// </summary>
		public bool Equals(DeviceMetricTelemetryPosition x, DeviceMetricTelemetryPosition y)
		{
			if (y != null && x != null)
			{
				if (x.Latitude.Equals(y.Latitude))
					return x.Longitude.Equals(y.Longitude);
			}
			return false;
		}

		/// <summary>
		/// Equal points always produce equal hashes because each coordinate's hash is added in.
		/// </summary>
		public int GetHashCode(DeviceMetricTelemetryPosition obj)
		{
			return obj.Latitude.GetHashCode() + obj.Longitude.GetHashCode();
		}

		#endregion
	}
}
