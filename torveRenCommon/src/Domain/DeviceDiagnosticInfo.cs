/*
 * Models a device's diagnostic snapshot for MongoDB storage and derives problem summaries from its
 * health flags. A false flag marks a failed check. The nullable flags treat null as not reported,
 * so only an explicit false counts, while Signal and Battery are plain bools and count whenever
 * they are false. HasProblem, ComponentsWithProblem and ComponentPriorityProblem are computed on
 * every read and are not stored. The last of them rebuilds the list through ComponentsWithProblem.
 * DeviceDiagnosticCan holds the CAN bus checks, which fold into a single CAN entry.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DeviceDiagnosticInfo
    {
        [BsonIgnoreIfNull]
        public DateTime CreationTime { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? ProblemFound { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? ProblemResolved { get; set; }

        [BsonIgnoreIfNull]
        public DeviceDiagnosticComponents Components { get; set; }

        [BsonIgnoreIfNull]
        public bool Signal { get; set; }

        [BsonIgnoreIfNull]
        public bool Battery { get; set; }

        [BsonIgnoreIfNull]
        public bool? Ignition { get; set; }

        [BsonIgnoreIfNull]
        public bool? Gps { get; set; }

        [BsonIgnoreIfNull]
        public bool? Rfid { get; set; }

        [BsonIgnoreIfNull]
        public bool? Lora { get; set; }
        
        [BsonIgnoreIfNull]
        public bool? Blocker { get; set; }

        [BsonIgnoreIfNull]
        public bool OdometerSentNotConfirmed { get; set; }

        /// <summary>
        /// Null when no CAN data was reported; HasCan and both problem checks depend on that.
        /// </summary>
        [BsonIgnoreIfNull]
        public DeviceDiagnosticCan Can { get; set; }

        
        [BsonIgnore]
        public bool HasCan { get { return Can != null; } }

        /// <summary>
        /// Tests only whether an RFID result was reported, not whether it passed.
        /// </summary>
        [BsonIgnore]
        public bool HasRfid { get { return Rfid != null; } }

        [BsonIgnore] 
        public bool HasProblem
        {
            get
            {
                // Example: Signal true, Battery true, Gps null and Lora false gives true through
                // Lora alone.
                var hasProblem = !Signal ||
                            !Battery ||
                            Ignition == false ||
                            Gps == false ||
                            Rfid == false ||
                            Lora == false ||
                            Blocker == false;

                // The CAN checks run only when no other flag has failed and Can is present, so a
                // null Can adds nothing here.
                if (!hasProblem && Can != null)
                {
                    hasProblem = Can.Speed == false ||
                                 Can.Rpm == false ||
                                 Can.Odometer == false ||
                                 Can.FuelLevel == false ||
                                 Can.OdometerValidation == false ||
                                 Can.SpeedValidation == false;
                }

                return hasProblem;
            }
        }


        [BsonIgnore]
        public List<EnumDiagnosticFilter> ComponentsWithProblem
        {
            get
            {
                // Entries are added in this fixed order, not by priority; ComponentPriorityProblem
                // does the sorting.
                var list = new List<EnumDiagnosticFilter>();
                if (!Signal)
                    list.Add(EnumDiagnosticFilter.SINAL);
                
                if (!Battery)
                    list.Add(EnumDiagnosticFilter.BATERIA);
                
                if (!OdometerSentNotConfirmed)
                    list.Add(EnumDiagnosticFilter.COMANDO_ODOMETRO);

                if (Ignition == false)
                    list.Add(EnumDiagnosticFilter.IGNICAO);
                
                if (Gps == false)
                    list.Add(EnumDiagnosticFilter.GPS);
                
                if (Rfid == false)
                    list.Add(EnumDiagnosticFilter.RFID);
                
                if (Lora == false)
                    list.Add(EnumDiagnosticFilter.LORA);
                
                if (Blocker == false)
                    list.Add(EnumDiagnosticFilter.BLOQUEIO);

                // With Can null, each ?. comparison becomes null == false, which is false, so CAN
                // is added only for an explicitly failed CAN check. For example, Can.Rpm false
                // with the rest null adds one CAN entry.
                if (Can?.Speed == false ||
                    Can?.Rpm == false ||
                    Can?.Odometer == false ||
                    Can?.FuelLevel == false ||
                    Can?.OdometerValidation == false ||
                    Can?.SpeedValidation == false)
                    list.Add(EnumDiagnosticFilter.CAN);
                
                return list;
            }
        }
        
        /// <summary>
        /// Takes the problem with the lowest ToInt value. On an empty list, FirstOrDefault yields
        /// the enum's default value, which is then converted.
        /// </summary>
        [BsonIgnore] 
        public int ComponentPriorityProblem { get { return ComponentsWithProblem.OrderBy(x => x.ToInt()).FirstOrDefault().ToInt(); } }
    }

    /// <summary>
    /// Null in a check means not reported; false means it failed.
    /// </summary>
    public class DeviceDiagnosticCan
    {
        [BsonIgnoreIfNull]
        public bool? Speed { get; set; }

        [BsonIgnoreIfNull]
        public bool? SpeedValidation { get; set; }

        [BsonIgnoreIfNull]
        public bool? Rpm { get; set; }

        [BsonIgnoreIfNull]
        public bool? Odometer { get; set; }

        [BsonIgnoreIfNull]
        public bool? OdometerValidation { get; set; }

        [BsonIgnoreIfNull]
        public bool? FuelLevel { get; set; }
    }

    public class DeviceDiagnosticVehicleInfo
    {
        [BsonIgnoreIfNull]
        public string Name { get; set; }

        [BsonIgnoreIfNull]
        public string BranchName { get; set; }
        
        [BsonIgnoreIfNull]
        public string CompanyId { get; set; }

        [BsonIgnoreIfNull]
        public DateTime InstallationTime { get; set; }

        [BsonIgnoreIfNull]
        public bool OnTest { get; set; }
    }
    
    public class DeviceDiagnosticComponents
    {
        [BsonIgnoreIfNull]
        public string Model { get; set; }

        [BsonIgnoreIfNull]
        public string Provider { get; set; }

        [BsonIgnoreIfNull]
        public string ProviderIccid { get; set; }

        [BsonIgnoreIfNull]
        public string MaxioSerialNumber { get; set; }
        
        [BsonIgnoreIfNull]
        public string ModelSerialNumber { get; set; }

        [BsonIgnoreIfNull]
        public string Components { get; set; }
    }
}
