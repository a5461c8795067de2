/*
 * Turns enum values into Portuguese display names and builds device command strings for reboot and
 * unblock requests. Each name lookup maps values through a switch and returns an empty string for
 * anything it does not map. The command builder picks its strings first by command type and then
 * by the device's manufacturer code. It returns a new list when a case matches, and null when no
 * case does.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;

namespace _torveRen.Common.Utilities
{
    public static class EnumNames
    {
        /// <summary>
        /// Values outside the four mapped members, such as an integer cast to the enum, give "".
        /// </summary>
        public static string GetFleetPolicySpeedSettingName(EnumFleetPolicySpeedSetting fleetSpeedSetting)
        {
            return fleetSpeedSetting switch
            {
                EnumFleetPolicySpeedSetting.MANUAL => "Manual",
                EnumFleetPolicySpeedSetting.AUTOMATIC => "Automática",
                EnumFleetPolicySpeedSetting.HYBRID => "Hibrida",
                EnumFleetPolicySpeedSetting.NONE => "Nenhum",
                _ => "",
            };
        }

        public static string GetPeriodicityName(EnumReportPeriodicity periodicity)
        {
            return periodicity switch
            {
                EnumReportPeriodicity.DAILY => "Diário",
                EnumReportPeriodicity.WEEKLY => "Semanal",
                EnumReportPeriodicity.MONTHLY => "Mensal",
                _ => "",
            };
        }

        public static string GetRoadTypeName(EnumRoadType? roadType)
        {
            // A null road type gives the same empty string as an unmapped value.
            if (roadType == null)
                return "";

            return roadType switch
            {
                EnumRoadType.FAST_ROAD => "Rodovia e via rápida",
                EnumRoadType.UNPAVED_ROAD => "Estrada não pavimentada",
                EnumRoadType.URBAN_ROAD => "Via Urbana",
                EnumRoadType.UNDEFINED_ROAD => "Via não classificada",
                _ => "",
            };
        }
        /// <summary>
        /// Manufacturer is an int, so each case compares it with the enum member cast to int. Every
        /// matched manufacturer returns its list at once, and only an unmatched one falls through
        /// to the final null.
        /// </summary>
        public static List<string> GetResetCommand(Domain.Device device, CommandType type)
        {
            List<string> commands = new List<string>();

            switch (type)
            {
                case CommandType.REBOOT:
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            // MaxPb devices get one generic command. Other Maxtrack devices get
                            // two commands built from their serial number, added in the order 11
                            // then 9.
                            if (device.IsMaxPb)
                            {
                                commands.Add("0000,reset");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",11");
                                commands.Add("0000," + device.SerialNumber + ",9");
                            }
                            return commands;
                        case (int)EnumManufacturer.SUNTECH:
                            // The IX419 product uses the ST419CMD prefix, and every other Suntech
                            // product uses ST300CMD.
                            if (device.ID_Product == (int)EnumProduct.IX419)
                                commands.Add("ST419CMD," + device.SerialNumber + ",02;Reboot");
                            else
                                commands.Add("ST300CMD," + device.SerialNumber + ",02;Reboot");
                            return commands;
                        case (int)EnumManufacturer.TELTONIKA:
                            commands.Add("user pass cpureset");
                            return commands;
                        case (int)EnumManufacturer.Omnicomm:
                            commands.Add("PASSWORD R");
                            return commands;
                    }break;
                // Unblock has no Omnicomm case, so an Omnicomm device gets null here.
                case CommandType.UNBLOCK:
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            if (device.IsMaxPb)
                            {
                                // The digit after "output 1" depends on the device: '1' for
                                // electronic-blocker devices, '2' otherwise.
                                char block = device.IsElectronicBlocker ? '1' : '2';
                                commands.Add($"0000,output 1 {block}");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",5,0,0");
                            }
                            return commands;
                        case (int)EnumManufacturer.SUNTECH:
                            commands.Add("ST300CMD;" + device.SerialNumber + ";02;Disable1");
                            return commands;
                        case (int)EnumManufacturer.TELTONIKA:
                            commands.Add("user pass setdigout 0");
                            return commands;
                    }break;
            }
            // Reached for command types other than REBOOT and UNBLOCK, or for a manufacturer with
            // no case. Callers get null, not an empty list.
            return null;
        }
    }
}
