/*
 * Builds the text commands sent over MQTT to one device, each as an opcode of two hex digits
 * followed by parameters printed as hex digits with X2 or X8. The whole string is then UTF-8
 * encoded, so the packet carries the ASCII characters of the hex digits rather than their raw byte
 * values; for example, "0350" becomes four bytes. Each supported method hands the bytes, a numeric
 * value, a CommandType, the manufacturer, the device ID and sometimes a description to SetCommand,
 * then returns GetCommand(). Unsupported methods return GetCommand() without calling SetCommand,
 * and some of them first log an INFO message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;

namespace _torveRen.Common.Tracking.Command.Protocols;

public class XirgoProtocol : CommandProtocol
{
    /// <summary>
    /// Copied from the device at construction; the command methods below never read it.
    /// </summary>
    private readonly string serialNumber;
    /// <summary>
    /// Fixed to XIRGO and passed to every SetCommand call.
    /// </summary>
    private readonly EnumManufacturer manufacturer;
    /// <summary>
    /// Kept as a reference and read on every call, so Block and Unblock see the blocker flags the
    /// device object holds at that moment, not at construction.
    /// </summary>
    private readonly Domain.Device device;

    /// <summary>
    /// Passes the serial number and the MQTT route to the base class; a null device throws before
    /// the constructor body runs, because device.SerialNumber is evaluated for the base call.
    /// </summary>
    public XirgoProtocol(Domain.Device device) : base(device.SerialNumber, CommandRoute.MQTT)
    {
        serialNumber = device.SerialNumber;
        manufacturer = EnumManufacturer.XIRGO;
        this.device = device;
    }

    /// <summary>
    /// The block type comes only from the device flags. A non-progressive electronic blocker gives
    /// 0 ("0100"), a non-progressive non-electronic blocker gives 1 ("0101"), and a device that is
    /// not flagged non-progressive gives 2 ("0102"). The same number is stored as the command
    /// value.
    /// </summary>
    public override CommandPacket Block(bool isProgressive = false)
    {
        var blockType = device.BlockerNotProgressive ? (device.IsElectronicBlocker ? 0 : 1) : 2;
        var command = $"01{blockType:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, (uint)blockType, CommandType.BLOCK, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    /// <summary>
    /// An electronic blocker gets 1 ("0101") and any other blocker gets 0 ("0100"), so the
    /// electronic case sends the payload that Block sends for a non-electronic non-progressive
    /// blocker.
    /// </summary>
    public override CommandPacket Unblock()
    {
        var blockType = device.IsElectronicBlocker ? 1 : 0;
        var command = $"01{blockType:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, (uint)blockType, CommandType.UNBLOCK, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket BuzzerOff()
    {
        var command = "0200";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.BUZZER_OFF, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket BuzzerOn()
    {
        var command = "0201";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 1, CommandType.BUZZER_ON, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    /// <summary>
    /// The payload "1E00" is stored with value 1, while Reboot and the request commands store 0.
    /// </summary>
    public override CommandPacket FactoryReset()
    {
        var command = "1E00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 1, CommandType.FACTORY_RESET, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket Reboot()
    {
        const string command = "1B00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REBOOT, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    /// <summary>
    /// RequestIccid, RequestVersion, RequestIMSI, RequestStatus and RequestSetup all send the
    /// identical payload "0A00"; only the CommandType passed to SetCommand tells them apart.
    /// </summary>
    public override CommandPacket RequestIccid()
    {
        const string command = "0A00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REQUEST_ICCID, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket RequestVersion()
    {
        const string command = "0A00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REQUEST_VERSION, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket RequestIMSI()
    {
        const string command = "0A00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REQUEST_IMSI, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    /// <summary>
    /// Like SetHourmeter, the report intervals, SetWifi and the other empty overrides here, this
    /// returns GetCommand() without calling SetCommand or logging anything.
    /// </summary>
    public override CommandPacket Redirect(string firstIp, int firstPort, string APN, string login, string pass)
    {
        return GetCommand();
    }

    public override CommandPacket RequestPosition()
    {
        const string command = "0F00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REQUEST_POSITION, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket RequestStatus()
    {
        const string command = "0A00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REQUEST_STATUS, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket RequestSetup()
    {
        const string command = "0A00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.REQUEST_SETUP, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket SetHourmeter(long hours)
    {
        return GetCommand();
    }

    public override CommandPacket SetIgnitionOffReportInterval(int igOffReportInterval, bool enableDeepSleep = false)
    {
        return GetCommand();
    }

    public override CommandPacket SetIgnitionOnReportInterval(int igOnReportInterval)
    {
        return GetCommand();
    }

    /// <summary>
    /// Null or anything above 255 falls back to 0 so that the speed fits in two hex digits; 80
    /// gives "0350". Values below zero are not clamped. Tolerance and outputMaxSpeedDisable play no
    /// part in the payload.
    /// </summary>
    public override CommandPacket SetMaxSpeed(int? maxSpeed, int? tolerance = null, bool outputMaxSpeedDisable = false)
    {
        if (maxSpeed == null || maxSpeed > 255) maxSpeed = 0;
        var command = $"03{maxSpeed:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Velocidade máxima = {maxSpeed}";

        SetCommand(byteCommand, null, null, (uint)maxSpeed, CommandType.MAX_SPEED, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// Same clamping as SetMaxSpeed under opcode 0B; 60 gives "0B3C".
    /// </summary>
    public override CommandPacket SetMaxSpeedRainy(int? maxSpeed)
    {
        if (maxSpeed == null || maxSpeed > 255) maxSpeed = 0;
        var command = $"0B{maxSpeed:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Velocidade máxima em chuva = {maxSpeed}";

        SetCommand(byteCommand, null, null, (uint)maxSpeed, CommandType.MAX_SPEED_RAINY, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    public override CommandPacket SetWifi(string ssid, string password, bool WPAAuthentication = true)
    {
        return GetCommand();
    }

    /// <summary>
    /// There is no clamping here, and X2 only sets a minimum width: 60 gives "173C", but 300 prints
    /// three digits ("1712C").
    /// </summary>
    public override CommandPacket SetMaxSpeedInsideGeozone(int maxSpeed)
    {
        string command = $"17{maxSpeed:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Velocidade máxima em geozone = {maxSpeed}";

        SetCommand(byteCommand, null, null, (uint)maxSpeed, CommandType.MAX_SPEED_INSIDE_GEOZONE, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// Same layout as SetMaxSpeedInsideGeozone with opcode 18, also without a range check.
    /// </summary>
    public override CommandPacket SetMaxSpeedRainyInsideGeozone(int maxSpeed)
    {
        string command = $"18{maxSpeed:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Velocidade máxima em geozone na chuva = {maxSpeed}";

        SetCommand(byteCommand, null, null, (uint)maxSpeed, CommandType.MAX_SPEED_RAINY_INSIDE_GEOZONE, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    public override CommandPacket minSpeedOnNeutral(int minSpeed)
    {
        return GetCommand();
    }

    /// <summary>
    /// The odometer is sent as eight hex digits, so 12345 gives "0900003039". The stored value is
    /// odometer * 1000 (12345000), computed in uint, so in the default unchecked context inputs
    /// above 4294967 wrap.
    /// </summary>
    public override CommandPacket SetOdometer(uint odometer)
    {
        string command = $"09{odometer:X8}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Odômetro = {odometer}";

        SetCommand(byteCommand, null, null, odometer * 1000, CommandType.SET_ODOMETER, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    public override CommandPacket SendDataToRs232(string data, bool isHexadecimal = false, bool doWrapCdata = true)
    {
        // Plain data is hex-encoded from its UTF-8 bytes; data flagged isHexadecimal is appended
        // as given. The doWrapCdata argument is ignored.
        string command = "15" + (isHexadecimal ? data : System.Convert.ToHexString(Encoding.UTF8.GetBytes(data)));
        // With isHexadecimal false, "AB" becomes "154142"; the description keeps the caller's
        // original data rather than the hex form.
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = "Envio para RS232 - Dados = " + data;

        SetCommand(byteCommand, null, null, 0, CommandType.SEND_TO_RS232, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// Each speed is clamped like SetMaxSpeed, and a fixed "00" byte follows the opcode. For 60, 80
    /// and 110 the command is "19003C506E", and only speed1 is stored as the value.
    /// </summary>
    public override CommandPacket SetSpeedByRoad(int? speed1, int? speed2, int? speed3)
    {
        if (speed1 == null || speed1 > 255) speed1 = 0;
        if (speed2 == null || speed2 > 255) speed2 = 0;
        if (speed3 == null || speed3 > 255) speed3 = 0;
        var command = "19";
        command += "00";
        command += $"{speed1:X2}";
        command += $"{speed2:X2}";
        command += $"{speed3:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Velocidade 1 = {speed1}, Velocidade 2 = {speed2}, Velocidade 3 = {speed3}";

        SetCommand(byteCommand, null, null, (uint)speed1, CommandType.SPEED_BY_ROAD, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// Each RPM is sent in hundreds by integer division, so 1500, 2500 and 3000 give "1D000F191E"
    /// and 2550 sends 25. There is no upper bound, so 25600 or more prints three digits. The stored
    /// value is the undivided rpmGreen, and the CommandType is the same SET_RPM_MAX that SetRpmMax
    /// uses.
    /// </summary>
    public override CommandPacket SetRpmRanges(int? rpmGreen, int? rpmYellow, int? rpmRed)
    {
        rpmGreen ??= 0;
        rpmYellow ??= 0;
        rpmRed ??= 0;

        var command = "1D";
        command += "00";
        command += $"{rpmGreen / 100:X2}";
        command += $"{rpmYellow / 100:X2}";
        command += $"{rpmRed / 100:X2}";

        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Faixa verde = {rpmGreen}, Faixa amarela = {rpmYellow}, Faixa Vermelha = {rpmRed}";

        SetCommand(byteCommand, null, null, (uint)rpmGreen, CommandType.SET_RPM_MAX, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// Sends "1F01" when active and "1F00" otherwise, with value 1 or 0 to match.
    /// </summary>
    public override CommandPacket SetAntiTheftOn(bool isActive)
    {
        var action = isActive ? "01" : "00";
        var command = $"1F{action}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = string.Format("Restrição de motorista : {0}", isActive ? "Habilitada" : "Desabilitada");

        SetCommand(byteCommand, null, null, (uint)(isActive ? 1 : 0), CommandType.SET_ANTITHEFT, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// The payload ends in 00 while the value is 1; SetIdentificationOff below does the reverse
    /// with "0E01" and value 0.
    /// </summary>
    public override CommandPacket SetIdentificationOn()
    {
        const string command = "0E00";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 1, CommandType.IDENTIFICATION_ON, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket SetIdentificationOff()
    {
        const string command = "0E01";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, 0, CommandType.IDENTIFICATION_OFF, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    public override CommandPacket SendMaxIOConfiguration()
    {
        return GetCommand();
    }

    /// <summary>
    /// Null inputs default to MEDIUM sensitivity and a LIGHT fleet. The payload is the
    /// sensitivity's integer plus 3 for any fleet other than HEAVY; for example, a sensitivity that
    /// maps to 1 on a light fleet gives "0C04". A result of 0, such as a heavy fleet with a
    /// sensitivity that maps to 0, returns before SetCommand.
    /// </summary>
    public override CommandPacket SetAccelerometerFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
    {
        if (accelerometerSensibility == null) accelerometerSensibility = EnumSensibility.MEDIUM;
        if (fleetType == null) fleetType = EnumFleetType.LIGHT;

        var dataMsg = accelerometerSensibility.ToInt();
        if (fleetType != EnumFleetType.HEAVY) dataMsg += 3;
        if (dataMsg == 0) return GetCommand();

        var command = $"0C{dataMsg:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = "Sensibilidade = " + accelerometerSensibility.GetDescription() + ", Tipo de frota = " + fleetType.GetDescription();

        SetCommand(byteCommand, null, null, (uint)dataMsg, CommandType.SET_ACCELEROMETER_FACTOR, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// The payload carries only DebounceSpeed, defaulted to 0 when null; 10 gives "040A".
    /// </summary>
    public override CommandPacket SetDebounceTolerance(int? DebounceSpeed, int? Debouncestopped)
    {
        DebounceSpeed ??= 0;
        var command = $"04{DebounceSpeed:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, (uint)DebounceSpeed, CommandType.SET_DEBOUNCE_TOLERANCE, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    /// <summary>
    /// A null tolerance is chosen per mask: 4 for CHEVROLET_S10, 10 for TOYOTA_HILUX, 6 for
    /// RENAULT_DUSTER and 7 for any other mask. The command is the opcode, the mask's integer, the
    /// tolerance and a fixed "0000"; a Hilux with no tolerance sends "1C", the mask code, then
    /// "0A0000".
    /// </summary>
    public override CommandPacket SetCanMask(EnumCANMask canMask, int? toleranceSpeed)
    {
        toleranceSpeed ??= canMask switch
        {
            EnumCANMask.CHEVROLET_S10 => 4,
            EnumCANMask.TOYOTA_HILUX => 10,
            EnumCANMask.RENAULT_DUSTER => 6,
            _ => 7,
        };

        var command = $"1C{canMask.ToInt():X2}{toleranceSpeed:X2}0000";
        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"CAN = {canMask.GetDescription()}, Tolerância da Velocidade CAN = {toleranceSpeed}";

        SetCommand(byteCommand, null, null, (uint)toleranceSpeed, CommandType.SET_CAN_MASK, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// The maximum RPM is sent in hundreds, so 3500 gives "0823", while the full 3500 is stored as
    /// the value. A null input sends "0800".
    /// </summary>
    public override CommandPacket SetRpmMax(int? rpmMax)
    {
        rpmMax ??= 0;
        var command = $"08{rpmMax / 100:X2}";
        var byteCommand = Encoding.UTF8.GetBytes(command);

        SetCommand(byteCommand, null, null, (uint)rpmMax, CommandType.SET_RPM_MAX, manufacturer, device.ID.ToString());

        return GetCommand();
    }

    /// <summary>
    /// Logs at INFO under the ALIVE application and returns without calling SetCommand; the
    /// remaining logging stubs below follow the same pattern.
    /// </summary>
    public override CommandPacket EmergencyOn()
    {
        Logger.CaptureMessage("EmergencyModeOn command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket EmergencyOff()
    {
        Logger.CaptureMessage("EmergencyModeOff command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SetLibraryinDevice(int id, int fileType)
    {
        Logger.CaptureMessage("DriverLibrary command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SetGeoFence(int id, int radius, double latitude, double longitude, int speed)
    {
        return GetCommand();
    }

    /// <summary>
    /// The payload is opcode 0D, the assistant flag, the iButton flag, a fixed "00" and "01" only
    /// when output equals "Bloqueio" exactly. Checklist is absent from the payload and appears only
    /// in the stored value iButton*100 + checklist*10 + blocking. With iButton 1, checklist 1,
    /// assistant 0 and "Bloqueio", the command is "0D00010001" and the value is 111.
    /// </summary>
    public override CommandPacket SetAntiTheftMode(int iButtonEnable, int checklist, string output, int fleetType, bool isDriverApp, int assistantIbuttonEnabled = 0, int timeout = 0)
    {
        var command = "0D";
        command += $"{assistantIbuttonEnabled:X2}";
        command += $"{iButtonEnable:X2}";
        command += "00";
        command += output == "Bloqueio" ? "01" : "00";
        var dataValue = (iButtonEnable * 100) + (checklist * 10) + ((output == "Bloqueio") ? 1 : 0);
        var byteCommand = Encoding.UTF8.GetBytes(command);
        // The placeholders are out of order, so argument {3} (assistant) prints second and {1},
        // driven by checklist, fills the driver-restriction text.
        var description = string.Format("Identificação = {0}, Identificação Assistente = {3}, Restrição de motorista = {1}, {2}",
                                         iButtonEnable == 1 ? "Habilitada" : "Desabilitada",
                                         checklist == 1 ? "Habilitada" : "Desabilitada",
                                         output,
                                         assistantIbuttonEnabled == 1 ? "Habilitada" : "Desabilitada");

        SetCommand(byteCommand, null, null, (uint)dataValue, CommandType.SET_DRIVERID_MODE, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// The speeds are clamped to 0..255 like SetMaxSpeed, and the debounce values only default to
    /// 0. For 80, 60, 5 and 0 the command is "10503C0500". The description reports tolerance as
    /// disabled only when debounceStopped equals 1.
    /// </summary>
    public override CommandPacket SetFleetPolicy(int? speedMax, int? speedMaxRain, int? debounceSpeed, int? debounceStopped)
    {
        if (speedMax == null || speedMax > 255) speedMax = 0;
        if (speedMaxRain == null || speedMaxRain > 255) speedMaxRain = 0;
        debounceSpeed ??= 0;
        debounceStopped ??= 0;

        var command = "10";
        command += $"{speedMax:X2}";
        command += $"{speedMaxRain:X2}";
        command += $"{debounceSpeed:X2}";
        command += $"{debounceStopped:X2}";

        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = "Comando de política de frota" +
                         " - Velocidade máxima = " + speedMax + "Km/h" +
                         ", Velocidade máxima na chuva = " + speedMaxRain + "Km/h" +
                         ", Tolerância " + (debounceStopped == 1 ? "Desabilitada" : "Habilitada") +
                         ", Tolerância de velocidade máxima = " + debounceSpeed + " segundos";

        SetCommand(byteCommand, null, null, (uint)speedMax, CommandType.SET_FLEET_POLICY, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    /// <summary>
    /// All eight fields default to 0 when null and are sent as X2 after opcode 11. Only
    /// rpmNeutralMax is divided by 100, so 900 sends "09", and that undivided 900 is stored as the
    /// value. The type is the same SET_FLEET_POLICY used by SetFleetPolicy.
    /// </summary>
    public override CommandPacket SetFleetPolicyCan(int? rpmNeutralMax, int? speedNeutralMin, int? fuelLvlMin, int? adBlueMin, int? supplyLimit, int? tolerancePedalKickDown, int? toleranceToTurnOff, int? fuelLvlDrop)
    {
        rpmNeutralMax ??= 0;
        speedNeutralMin ??= 0;
        fuelLvlMin ??= 0;
        adBlueMin ??= 0;
        supplyLimit ??= 0;
        tolerancePedalKickDown ??= 0;
        toleranceToTurnOff ??= 0;
        fuelLvlDrop ??= 0;

        var command = "11";
        command += $"{rpmNeutralMax / 100:X2}";
        command += $"{speedNeutralMin:X2}";
        command += $"{fuelLvlMin:X2}";
        command += $"{adBlueMin:X2}";
        command += $"{supplyLimit:X2}";
        command += $"{tolerancePedalKickDown:X2}";
        command += $"{toleranceToTurnOff:X2}";
        // fuelLvlDrop is defaulted to 0 like the other fields. It is absent from the
        // description.
        command += $"{fuelLvlDrop:X2}";

        var byteCommand = Encoding.UTF8.GetBytes(command);
        var description = $"Rpm máximo neutro = {rpmNeutralMax}" +
                            $", Velocidade mínima neutro = {speedNeutralMin}Km/h," +
                            $" Nível mínimo de tanque = {fuelLvlMin}L" +
                            $", Nível mínimo de tanque de arla = {adBlueMin}L" +
                            $", Limite de abastecimento = {supplyLimit}L," +
                            $" Tolerância de Kickdown do pedal = {tolerancePedalKickDown} segundos" +
                            $", Tolerância para desligar o veículo = {toleranceToTurnOff} minutos";

        SetCommand(byteCommand, null, null, (uint)rpmNeutralMax, CommandType.SET_FLEET_POLICY, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    public override CommandPacket AddDriverID(List<string> IDCards, int count = 0, bool usingDeviceID = false, List<string> driversNames = null)
    {
        return GetCommand();
    }

    /// <summary>
    /// A null list returns without SetCommand. For each weekday, Find takes the first matching
    /// period, so later duplicates are ignored. A missing or disabled day is sent as "2400", and an
    /// enabled day as Start and End in hex; for example, Monday 8 to 18 gives "0812". A trailing
    /// "0100" or "0000" flags automatic blocking, giving a 34-character command. Monday's Start is
    /// stored as the value.
    /// </summary>
    public override CommandPacket SetPeriodOfMoviment(List<Period> periods, bool doBlockAutomatically = false)
    {
        if (periods == null) return GetCommand();

        var monday = periods.Find(x => x.DayOfWeek == DayOfWeek.Monday) ?? new Period() { Enabled = false };
        var tuesday = periods.Find(x => x.DayOfWeek == DayOfWeek.Tuesday) ?? new Period() { Enabled = false };
        var wednesday = periods.Find(x => x.DayOfWeek == DayOfWeek.Wednesday) ?? new Period() { Enabled = false };
        var thursday = periods.Find(x => x.DayOfWeek == DayOfWeek.Thursday) ?? new Period() { Enabled = false };
        var friday = periods.Find(x => x.DayOfWeek == DayOfWeek.Friday) ?? new Period() { Enabled = false };
        var saturday = periods.Find(x => x.DayOfWeek == DayOfWeek.Saturday) ?? new Period() { Enabled = false };
        var sunday = periods.Find(x => x.DayOfWeek == DayOfWeek.Sunday) ?? new Period() { Enabled = false };

        var command = "1A";
        command += monday.Enabled ? $"{monday.Start:X2}{monday.End:X2}" : "2400";
        command += tuesday.Enabled ? $"{tuesday.Start:X2}{tuesday.End:X2}" : "2400";
        command += wednesday.Enabled ? $"{wednesday.Start:X2}{wednesday.End:X2}" : "2400";
        command += thursday.Enabled ? $"{thursday.Start:X2}{thursday.End:X2}" : "2400";
        command += friday.Enabled ? $"{friday.Start:X2}{friday.End:X2}" : "2400";
        command += saturday.Enabled ? $"{saturday.Start:X2}{saturday.End:X2}" : "2400";
        command += sunday.Enabled ? $"{sunday.Start:X2}{sunday.End:X2}" : "2400";
        command += doBlockAutomatically ? "0100" : "0000";

        var byteCommand = Encoding.UTF8.GetBytes(command);
        // The description joins every period in list order, so duplicates and days skipped by Find
        // still appear here.
        var values = string.Join(",", periods.Select(x => x.Description).ToArray());
        var description = $"Períodos = {values}, Bloqueio automático = {(doBlockAutomatically ? "Ativado" : "Desativado")}";

        SetCommand(byteCommand, null, null, (uint)monday.Start, CommandType.SET_PERIOD, manufacturer, device.ID.ToString(), description: description);

        return GetCommand();
    }

    public override CommandPacket GetDrivers(int index)
    {
        return GetCommand();
    }

    public override CommandPacket RemoveDriverID(string IDCard, int count = 0)
    {
        return GetCommand();
    }

    public override CommandPacket RemoveAllDriverIDs()
    {
        return GetCommand();
    }

    public override CommandPacket SendSensorConfiguration(string numberSensor)
    {
        return GetCommand();
    }

    /// <summary>
    /// The command string is not sent; the method only logs and returns.
    /// </summary>
    public override CommandPacket SendGenericCommand(string command)
    {
        Logger.CaptureMessage("SendGenericCommand command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket UploadAlarmFiles(string imei, string alarmLabel, string alarmType)
    {
        Logger.CaptureMessage("UploadAlarmFiles command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket UploadHistoricalVideo(string file)
    {
        Logger.CaptureMessage("UploadHistoricalVideo command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket RequestFileList()
    {
        Logger.CaptureMessage("RequestFileList command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SetCameraSensitivity(int productId, double value, int? type = null, double? duration = null, int? speed = null)
    {
        Logger.CaptureMessage("SetCameraSensitivity command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket RequestCameraSensitivity(int type)
    {
        Logger.CaptureMessage("RequestCameraSensitivity command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SendVirtualIgnitionCommand(bool enabled, int volts)
    {
        Logger.CaptureMessage("SendVirtualIgnitionCommand command not implemented for Xirgo devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket GetSensors()
    {
        Logger.CaptureMessage("GetSensors command not implemented for Xirgo devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SetCanInformationOff()
    {
        Logger.CaptureMessage("SetCanInformationOff command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SetCurveFactor(EnumSensibility? accelerometerSensibility, EnumFleetType? fleetType)
    {
        Logger.CaptureMessage("SetCurveFactor command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }

    public override CommandPacket SetTATConfiguration(bool periodic, int movimentPeriod, int stopPeriod, int timeOfDay)
    {
        Logger.CaptureMessage("SetTATConfiguration command not implemented for XIRGO devices", Logger.LogLevel.INFO, Logger.Application.ALIVE);

        return GetCommand();
    }
}
