/*
 * Maps a manufacturer-specific device event code to a shared reason record, using the static codes
 * table. Each manufacturer reads one column of that table: Rst, Maxtrack, Suntech, Vmais or
 * NewTec, while five manufacturers share the Evt column. Get returns a prefixed key plus
 * description, GetEvent returns the record's Event, and GetCodes lists every record with a
 * positive code in that column. Unknown manufacturers yield null from all three.
 */
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;

namespace _torveRen.Common.Domain;

public static partial class DeviceTransmissionReason
{
    /// <summary>
    /// Shared lookup table searched by every method here; none of them checks it for null, so it
    /// has to be filled before the first call, since FirstOrDefault and Where throw on a null
    /// source.
    /// </summary>
    private static List<DeviceTransmissionReasonData> codes;

    /// <summary>
    /// Returns null when the manufacturer is unmapped or no record matches. Otherwise the key is
    /// the column prefix followed by the code, so MAXTRACK with code 12 gives "MXT12".
    /// </summary>
    public static KeyValuePair<string, string>? Get(EnumManufacturer manufacturer, long code)
    {
        DeviceTransmissionReasonData data;
        string key;
        switch (manufacturer)
        {
            case EnumManufacturer.RST:
                // FirstOrDefault keeps only the first match, so if two records carry the same
                // code, the earlier record in the list wins. Records whose column is null never
                // equal a long code.
                data = codes.FirstOrDefault(x => x.Rst == code);
                key = "RST";
                break;
            case EnumManufacturer.MAXTRACK:
                data = codes.FirstOrDefault(x => x.Maxtrack == code);
                key = "MXT";
                break;
            case EnumManufacturer.SUNTECH:
                data = codes.FirstOrDefault(x => x.Suntech == code);
                key = "STC";
                break;
            case EnumManufacturer.TELTONIKA:
            case EnumManufacturer.MAXPB:
            case EnumManufacturer.XIRGO:
            case EnumManufacturer._TORVEREN:
            case EnumManufacturer.X3TECH:
                // These five manufacturers share the Evt column and the "EVT" prefix, so one code
                // means the same reason for all of them.
                data = codes.FirstOrDefault(x => x.Evt == code);
                key = "EVT";
                break;
            case EnumManufacturer.V_MAIS:
                data = codes.FirstOrDefault(x => x.Vmais == code);
                key = "V+";
                break;
            case EnumManufacturer.NEW_TEC:
                data = codes.FirstOrDefault(x => x.NewTec == code);
                key = "NTC";
                break;
            // A null key is never used, because data is also null here and the method returns
            // before building the pair.
            default:
                data = null;
                key = null;
                break;
        }

        if (data == null)
            return null;

        return new KeyValuePair<string, string>($"{key}{code}", data.Description);
    }

    /// <summary>
    /// Always searches the Evt column with the "EVT" prefix, whatever device sent the code, so code
    /// 5 gives "EVT5" if a record matches.
    /// </summary>
    public static KeyValuePair<string, string>? GetDeviceMessage(long code)
    {
        DeviceTransmissionReasonData data;
        const string key = "EVT";
        data = codes.FirstOrDefault(x => x.Evt == code);

        if (data == null)
            return null;

        return new KeyValuePair<string, string>($"{key}{code}", data.Description);
    }

    /// <summary>
    /// Uses the same column choice as Get but returns the record's Event instead of a description.
    /// The result is null both when nothing matches and when the matched record's Event is null, so
    /// callers can't tell these cases apart.
    /// </summary>
    public static TransmissionReason? GetEvent(EnumManufacturer manufacturer, long code)
    {
        DeviceTransmissionReasonData data;
        switch (manufacturer)
        {
            case EnumManufacturer.RST:
                data = codes.FirstOrDefault(x => x.Rst == code);
                break;
            case EnumManufacturer.MAXTRACK:
                data = codes.FirstOrDefault(x => x.Maxtrack == code);
                break;
            case EnumManufacturer.SUNTECH:
                data = codes.FirstOrDefault(x => x.Suntech == code);
                break;
            case EnumManufacturer.TELTONIKA:
            case EnumManufacturer.MAXPB:
            case EnumManufacturer.XIRGO:
            case EnumManufacturer._TORVEREN:
            case EnumManufacturer.X3TECH:
                data = codes.FirstOrDefault(x => x.Evt == code);
                break;
            case EnumManufacturer.V_MAIS:
                data = codes.FirstOrDefault(x => x.Vmais == code);
                break;
            case EnumManufacturer.NEW_TEC:
                data = codes.FirstOrDefault(x => x.NewTec == code);
                break;
            default:
                data = null;
                break;
        }

        if (data == null)
            return null;

        return data.Event;
    }

    /// <summary>
    /// Builds a new list on each call. Codes of zero or below are filtered out, so such a code can
    /// still resolve through Get but never appears here.
    /// </summary>
    public static List<DeviceTransmissionReasonData> GetCodes(EnumManufacturer manufacturer)
    {
        List<DeviceTransmissionReasonData> data;
        switch (manufacturer)
        {
            case EnumManufacturer.RST:
                data = codes.Where(x => x.Rst != null && x.Rst > 0).ToList();
                break;
            case EnumManufacturer.MAXTRACK:
                data = codes.Where(x => x.Maxtrack != null && x.Maxtrack > 0).ToList();
                break;
            case EnumManufacturer.SUNTECH:
                data = codes.Where(x => x.Suntech != null && x.Suntech > 0).ToList();
                break;
            case EnumManufacturer.MAXPB:
                data = codes.Where(x => x.Evt != null && x.Evt > 0).ToList();
                break;
            case EnumManufacturer.XIRGO:
                data = codes.Where(x => x.Evt != null && x.Evt > 0).ToList();
                break;
            case EnumManufacturer._TORVEREN:
                data = codes.Where(x => x.Evt != null && x.Evt > 0).ToList();
                break;
            case EnumManufacturer.TELTONIKA:
                data = codes.Where(x => x.Evt != null && x.Evt > 0).ToList();
                break;
            case EnumManufacturer.X3TECH:
                data = codes.Where(x => x.Evt != null && x.Evt > 0).ToList();
                break;
            case EnumManufacturer.V_MAIS:
                data = codes.Where(x => x.Vmais != null && x.Vmais > 0).ToList();
                break;
            case EnumManufacturer.NEW_TEC:
                data = codes.Where(x => x.NewTec != null && x.NewTec > 0).ToList();
                break;
            // Unmapped manufacturers get null rather than an empty list, so callers must check for
            // null before iterating.
            default:
                data = null;
                break;
        }

        return data;
    }
}
