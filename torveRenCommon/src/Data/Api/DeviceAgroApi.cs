/*
 * Carries the descriptive data of one agricultural device: identity, brand, model and plate, FIPE
 * type and subtype with display names, CAN information as text and as enum codes, license dates
 * and status, and a set of telemetry entries. There is no logic; every property is a plain
 * settable value.
 */
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;

namespace _torveRen.Common.Data.Api;

public class DeviceAgroApi
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string SerialNumber { get; set; }
    public string Brand { get; set; }
    public string Model { get; set; }
    public string Plate { get; set; }
    public EnumFipeType Type { get; set; }
    public string TypeName { get; set; }
    public EnumFipeSubType SubType { get; set; }
    public string SubTypeName { get; set; }
    public List<string> CanInformationList { get; set; }
    public List<EnumCanInformation> CanInformationCodeList { get; set; }
    public DateTime? LicenseActivated { get; set; }
    public DateTime? LicenseExpiration { get; set; }
    public EnumLicenseStatus LicenseStatus { get; set; }
    public HashSet<Information> TelemetryInformation { get; set; }
    public bool IsWithAnActiveLicense { get; set; }
    public bool IsNonShared { get; set; }
}
