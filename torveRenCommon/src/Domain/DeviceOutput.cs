/*
 * Holds a device's output states as stored integers. Read-only flags report an output as on when
 * its integer equals the ON event code.
 */
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
    public class DeviceOutput
	{
		#region Blocker

		/// <summary>
		/// A non-nullable int is never null, so BsonIgnoreIfNull has no effect and Blocker, Buzzer
		/// and BuzzerOutput3 are always stored, as 0 when unset.
		/// </summary>
		[BsonIgnoreIfNull]
		public int Blocker { get; set; }

		[BsonIgnore]
		public bool BlockerOn
		{
			get { return Blocker ==EnumEventType.ON.ToInt(); }
		}

		#endregion

		#region Buzzer

		[BsonIgnoreIfNull]
		public int Buzzer { get; set; }

		[BsonIgnore]
		public bool BuzzerOn
		{
			// Reports on when either the main buzzer or the output-3 buzzer holds the ON code.
			get { return Buzzer == EnumEventType.ON.ToInt() ||
                            BuzzerOutput3 == EnumEventType.ON.ToInt(); }
		}

        [BsonIgnoreIfNull]
        public int BuzzerOutput3 { get; set; }

		#endregion

        #region Generic

        [BsonIgnoreIfNull]
        public int? Generic { get; set; }
        #endregion


        #region TrailerLck
        [BsonIgnoreIfNull]
        public int? TrailerLck { get;  set; }
        [BsonIgnoreIfNull]
        public int? TrailerLck2 { get; set; }
        [BsonIgnoreIfNull]
        public int? TrailerLck3 { get; set; }
        #endregion
		[BsonIgnoreIfNull]
		public int? FithWhell { get; set; }

	}
}
