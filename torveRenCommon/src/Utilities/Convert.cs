using MongoDB.Bson;
using Newtonsoft.Json;
using Simplify.NET;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Abstractions;
using static System.Configuration.ConfigurationManager;

namespace _torveRen.Common.Utilities
{
    public static class Convert
    {
        public static string ToXml<T>(T value)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            var settings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = false,
                Encoding = System.Text.Encoding.GetEncoding("ISO-8859-1"),
                NewLineHandling = NewLineHandling.Entitize,
                NamespaceHandling = NamespaceHandling.OmitDuplicates
            };

            string output;
            var serializer = new XmlSerializer(typeof (T));
            using (var memoryStream = new MemoryStream())
            {
                using (var xmlWriter = XmlWriter.Create(memoryStream, settings))
                {
                    serializer.Serialize(xmlWriter, value, ns);
                    memoryStream.Position = 0;
                    output = new StreamReader(memoryStream).ReadToEnd();
                }
            }

            return output;
        }

        public static T Cast<T>(this object obj)
        {
            var type = typeof (T);
            var o = Activator.CreateInstance(type, false);

            var membersInfos =
                type.GetMembers()
                    .ToList()
                    .Where
                    (source => source.MemberType == MemberTypes.Property)
                    .ToList();

            foreach (var memberInfo in
                membersInfos.Where
                (memberInfo => membersInfos.Select
                   (c => c.Name)
                   .ToList()
                   .Contains(memberInfo.Name)).ToList())
            {
                var pi = typeof (T).GetProperty(memberInfo.Name);

                if (pi == null || !pi.CanWrite)
                    continue;

                var property = obj.GetType().GetProperty(memberInfo.Name);

                if (property == null)
                    continue;

                var value = property.GetValue(obj, null);
                pi.SetValue(o, value, null);
            }

            return (T) o;
        }

        /// <summary>
        /// Copy previous value of property id actual value is null.
        /// </summary>
        [Description("Copy previous value of property id actual value is null.")]
        public static T Copy<T>(this object actual, object previous)
        {
            var type = typeof (T);
            var o = Activator.CreateInstance(type, false);

            var membersInfos =
                type.GetMembers()
                    .ToList()
                    .Where
                    (source => source.MemberType == MemberTypes.Property)
                    .ToList();

            foreach (var memberInfo in
                membersInfos.Where
                (memberInfo => membersInfos.Select
                   (c => c.Name)
                   .ToList()
                   .Contains(memberInfo.Name)).ToList())
            {
                var pi = typeof (T).GetProperty(memberInfo.Name);

                if (pi == null || !pi.CanWrite)
                    continue;

                var actualProperty = actual.GetType().GetProperty(memberInfo.Name);
                var previousProperty = previous.GetType().GetProperty(memberInfo.Name);

                if (actualProperty == null)
                    continue;

                var value = actualProperty.GetValue(actual, null);

                if (value == null && previousProperty != null)
                {
                    value = previousProperty.GetValue(previous, null);
                }

                pi.SetValue(o, value, null);
            }

            return (T) o;
        }

        public static List<T> CloneList<T>(this List<T> listToClone) where T : ICloneable
        {
            return listToClone.ConvertAll<T>(delegate(T x) { return (T) x.Clone(); });
        }

        /// <summary>
        ///     Converte de string para int em valores decimais. Ex.: R$ 1,51 - 151.
        /// </summary>
        /// <param name="value">Valor em Money para ser convertido</param>
        /// <returns>int</returns>
        public static int ToMoney(string value)
        {
            return int.Parse(Common.Text.Text.OnlyNumbers(value, ""));
        }

        /// <summary>
        ///     Converte de int(valores decimais) pra string. Ex.: 151 - R$ 1,51
        /// </summary>
        /// <param name="value">Valor em decimal para ser convertido</param>
        /// <param name="removeSymbol">Rmove o simbolo R$</param>
        /// <returns>Money</returns>
        public static string ToMoney(this int value, bool removeSymbol = false)
        {
            string valueToString = (((decimal) value/100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat));

            if (removeSymbol)
            {
                valueToString = valueToString.ToLower().Replace("r$", string.Empty).Trim();
            }
            return valueToString;
        }

        public static string ToMoney(long value, bool removeSymbol = false)
        {
            string valueToString = (((decimal)value / 100).ToString("C", System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat));

            if (removeSymbol)
            {
                valueToString = valueToString.ToLower().Replace("r$", string.Empty).Trim();
            }
            return valueToString;
        }

        /// <summary>
        ///     Converte do valor exato do dinheiro Ex: 151 para 1,51 esta tipo de dados padrão em nosso Database.
        /// </summary>
        /// <param name="value">Valor em decimal</param>
        /// <returns>float</returns>
        public static float IntToMoney(int value)
        {
            return value/100f;
        }

        /// <summary>
        ///     Converte do valor exato do dinheiro Ex: 1,51 para 151  esta tipo de dados padrão em nosso Database.
        /// </summary>
        /// <param name="value">Valor em decimal</param>
        /// <returns>int</returns>
        public static int MoneyToInt(float value)
        {
            return (int) (Math.Round((double) value, 2, MidpointRounding.ToEven)*100);
        }

        /// <summary>
        ///     Converte do valor exato do dinheiro Ex: 1,51 para 151  esta tipo de dados padrão em nosso Database.
        /// </summary>
        /// <param name="value">Valor em decimal</param>
        /// <returns>int</returns>
        public static int MoneyToInt(decimal value)
        {
            return (int) (Decimal.Round(value, 2, MidpointRounding.ToEven)*100);
        }

        public static string ReplaceBreakLine(this string value)
        {
            return Regex.Replace(value, @"\r\n?|\n", "<br>");
        }

        public static string ToHexadecimal(this int value)
        {
            return string.Format("{0,4:X8}", value).Trim();
        }

        public static int FromHexadecimal(this string value)
        {
            return System.Convert.ToInt32(value, 16);
        }

        public static string HexToString(this string value)
        {
            var bytes = Enumerable.Range(0, value.Trim().Length)
                .Where(x => x%2 == 0)
                .Select(x => System.Convert.ToByte(value.Substring(x, 2), 16))
                .ToArray();

            return Encoding.ASCII.GetString(bytes);
        }

        public static string StringToHex(this string value)
        {
            var sb = new StringBuilder();
            foreach (var t in value)
            {
                sb.Append(System.Convert.ToInt32(t).ToString("x"));
            }
            return sb.ToString();
        }

        public static byte[] ToArray(this Stream input)
        {
            var buffer = new byte[16*1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static byte[] ToArray(this Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Gif);
                return ms.ToArray();
            }
        }

        public static List<LatLngData> ToListLatLngData(this HashSet<DeviceMetricTelemetryPosition> coordinates)
        {
            if (coordinates == null)
                return null;
            return coordinates.Select(x => new _torveRen.Common.Data.General.LatLngData() { Lat = x.Latitude, Lng = x.Longitude }).ToList();
        }

        public static LatLngData ToLatLngData(this PointData coordinate)
        {
            return coordinate != null ? new _torveRen.Common.Data.General.LatLngData() { Lat = coordinate.Latitude, Lng = coordinate.Longitude } : null;
        }

        public static List<LatLngData> ToListLatLngData(this List<PointData> coordinates)
        {
            if (coordinates == null)
                return null;
            return coordinates.Select(x => new _torveRen.Common.Data.General.LatLngData() { Lat = x.Latitude, Lng = x.Longitude }).ToList();
        }

        public static PointData ToPointData(this LatLngData coordinate)
        {
            return coordinate != null ? new PointData() { Latitude = coordinate.Lat, Longitude = coordinate.Lng } : null;
        }
        public static double[] ToArrayOfDouble(this LatLngData coordinate)
        {
            return coordinate != null ? new double[2] { coordinate.Lng, coordinate.Lat } : null;
        }

        public static List<double[]> ToListArrayOfDouble(this List<LatLngData> coordinates)
        {
            if (coordinates != null && coordinates.Count > 0)
            {
                List<double[]> aux = new List<double[]>();
                foreach(LatLngData coordinate in coordinates) 
                {
                    aux.Add(coordinate.ToArrayOfDouble());
                }
                return aux;
            }     
            return null;
        }
        public static List<List<double[]>> ToListOfListArrayOfDouble(this List<List<LatLngData>> coordinates)
        {
            if (coordinates != null && coordinates.Count > 0)
            {
                List<List<double[]>> aux = new List<List<double[]>>();
                foreach(List<LatLngData> coordinate in coordinates) 
                {
                    aux.Add(coordinate.ToListArrayOfDouble());
                }
                return aux;
            }     
            return null;
        }

        public static List<PointData> ToListPointData(this List<LatLngData> coordinates)
        {
            if (coordinates == null)
                return null;
            return coordinates.Select(x => new PointData() { Latitude = x.Lat, Longitude = x.Lng }).ToList();
        }

        public static List<PointData> ToListPointData(this List<Simplify.NET.Point> coordinates)
        {
            var list = new List<PointData>();
            foreach (var c in coordinates)
            {
                list.Add(new PointData() { Latitude = c.Y, Longitude = c.X});
            }
            return list;
        }
        
        public static LatLngData GetLatLngData(this IDevicePosition coordinate)
        {
            return coordinate == null ? null : new LatLngData() { Lat = coordinate.Latitude, Lng = coordinate.Longitude };
        }

        public static List<LatLngData> GetListLatLngData(this List<IDevicePosition> coordinates)
        {
            return coordinates == null ? null : coordinates.Select(x => new LatLngData() { Lat = x.Latitude, Lng = x.Longitude }).ToList();
        }
        public static void SetLatLngData(this IDevicePosition position, LatLngData latLngData)
        {
            if (position == null || latLngData == null)
                return;

            position.UpdateCoordinate(latLngData.Lat, latLngData.Lng);
        }
        public static DeviceMetricTelemetryPosition GetLatLong(this LatLngData coordinate)
        {
            return coordinate != null ? new DeviceMetricTelemetryPosition { Latitude = coordinate.Lat, Longitude = coordinate.Lng } : null;
        }

        public static LatLngData GetLatLngData(this DeviceMetricTelemetryPosition coordinate)
        {
            return coordinate != null ? new LatLngData { Lat = coordinate.Latitude, Lng = coordinate.Longitude } : null;
        }

        public static List<LatLngData> GetListLatLngData(this List<DeviceMetricTelemetryPosition> coordinates)
        {
            return coordinates == null ? null : coordinates.Select(x => new LatLngData() { Lat = x.Latitude, Lng = x.Longitude }).ToList();
        }

        public static DeviceMetricTelemetryPosition GetLatLong(this IDevicePosition coordinate)
        {
            return coordinate != null ? new DeviceMetricTelemetryPosition() { Latitude = coordinate.Latitude, Longitude = coordinate.Longitude } : null;

        }
        public static List<LatLngData> GetLatLngData(this List<DeviceMetricTelemetryPosition> coordinates)
        {
            return coordinates == null ? null : coordinates.Select(x => new LatLngData() { Lat = x.Latitude, Lng = x.Longitude }).ToList();

        }

        public static PointData GetPointData(this IDevicePosition value)
        {
            return value == null ? null : new PointData() { Latitude = value.Latitude, Longitude = value.Longitude };
        }

        public static List<IDevicePosition> SimplifyList(this List<IDevicePosition> list)
        {
            return new List<IDevicePosition>() { list.FirstOrDefault(), list.LastOrDefault() };
        }

        public static MemoryStream Base64ToStream(string input)
        {
            byte[] imageBytes = System.Convert.FromBase64String(input);
            return new MemoryStream(imageBytes, 0, imageBytes.Length);
        }

        public static Image Base64ToImage(string input)
        {
            var stream = Base64ToStream(input);
            return Image.FromStream(stream, true);
        }

        public static List<decimal> ToDecimal(this List<double> list)
        {
            if(list != null)
            {
                var listDecimal = new List<decimal>();

                foreach(var item in list)
                {
                    listDecimal.Add((decimal) item);
                }

                return listDecimal;
            }

            return null;
        }

        public static List<double> ToDouble(this List<decimal> list)
        {
            if(list != null)
            {
                var listDouble = new List<double>();

                foreach(var item in list)
                {
                    listDouble.Add((double) item);
                }

                return listDouble;
            }

            return null;
        }

        public static double? SeedLineToSeedAverage(this List<KeyValueData<int, int>> value, double? speed, double? timeElapsed)
        {
            double? newValue = null;

            if (value != null && speed > 0 && timeElapsed > 0)
            {
                var aux = new List<double?>();
                foreach (var item in value)
                {
                    var newItem = new KeyValueData<int, double?>{
                        Key = item.Key,
                        Value = item.Value
                    };

                    if (newItem.Value > 0)
                    {
                        aux.Add(newItem.Value);
                    }

                }
                var seedAverage = aux.Average();
                newValue = Calculator.SeedPerSecondToSeedPerMeter(seedAverage.Value, speed.Value, timeElapsed.Value);
            }

            return newValue;
        }

        /// <summary>
        /// Binario para decimal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int BinToDec(this string value)
        {
            return System.Convert.ToInt32(value, 2);
        }
        /// <summary>
        /// Hexadecimal para binario
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string HexToBin(this string value)
        {
            return System.Convert.ToString(System.Convert.ToInt64(value, 16), 2).PadLeft(value.Length * 4, '0');
        }

        public static string Base64ToString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            try
            {
                byte[] data = System.Convert.FromBase64String(input);
                input = System.Text.Encoding.ASCII.GetString(data);

                return input;

            }catch(Exception)
            {
                return input;
            }

        }

        public static DeviceGpsData ToDeviceGpsData(this DeviceGps deviceGps)
        {
            if (deviceGps != null)
            {
                return new DeviceGpsData
                {
                    ID = deviceGps.ID.ToString(),
                    TransmissionReason = deviceGps.DeviceComm?.TransmissionReason ?? 0,
                    ID_Device = deviceGps.ID_Device.ToString(),
                    Blocker = deviceGps.DeviceOutput?.Blocker ?? EnumEventType.OFF.ToInt(),
                    Buzzer = deviceGps.DeviceOutput?.Buzzer ?? EnumEventType.OFF.ToInt(),
                    MemoryIndex = deviceGps.MemoryIndex ?? 0,
                    Speed = deviceGps.Speed,
                    EventsType = deviceGps.EventsType,
                    SpeedExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.SpeedExceed,
                    NormalSpeedReturn = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.NormalSpeedReturn,
                    SpeedRpmExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.SpeedRpmExceed,
                    RpmMovingExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.RpmMovingExceed,
                    RpmStoppedExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.RpmStoppedExceed,
                    AccelerationExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.AccelerationExceed,
                    DecelerationExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.DecelerationExceed,
                    CurveExceed = deviceGps.DeviceEvent != null && deviceGps.DeviceEvent.CurveExceed,
                    IsOnline = deviceGps.DeviceEvent?.IsGprsConnectionValid ?? false,
                    Idling = deviceGps.DeviceComm?.IsIdling ?? false,
                    IsMobile = deviceGps.IsMobile,
                    IsMoving = deviceGps.IsMoving,
                    Rpm = deviceGps.DeviceLinearInput?.Rpm ?? 0,
                    Edn2 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn2 == EnumEventType.ON.ToInt(),
                    Edn3 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn3 == EnumEventType.ON.ToInt(),
                    Edn4 = deviceGps.DeviceInput != null && deviceGps.DeviceInput.Edn4 == EnumEventType.ON.ToInt(),
                    PowerSupply = deviceGps.DeviceLinearInput?.PowerSupply ?? 0,
                    IButton = deviceGps.DeviceComm != null ? deviceGps.DeviceComm.IButton : string.Empty,
                    DriverId = deviceGps.DriverId.ToString(),
                    TrueDriver = deviceGps.TrueDriver,
                    Odometer = deviceGps.DeviceLinearInput?.Odometer ?? 0,
                    CreationTime = deviceGps.CreationTime,
                    Ignition = deviceGps.DeviceInput?.Ignition ?? EnumEventType.OFF.ToInt(),
                    Latitude = deviceGps.Latitude,
                    Longitude = deviceGps.Longitude,
                    Altitude = deviceGps.Altitude,
                    NorthAngle = deviceGps.NorthAngle,
                    Location = deviceGps.Location,
                    DevicePointOfInterest = deviceGps.PointOfInterest,
                    DeviceGeoFence = deviceGps.GeoFence,
                    DeviceCanBus = deviceGps.DeviceCanBus,
                    Macro = deviceGps.DeviceMacroInput,
                    EngineRunning = deviceGps.EngineRunning,
                    IsReconstruction = deviceGps.IsReconstruction

                };
            }

            return null;
        }

        public static long HexByteArrayToLong(byte[] hexArray)
        {
            return Int64.Parse(System.BitConverter.ToString(hexArray).Replace("-", ""), System.Globalization.NumberStyles.HexNumber);
        }

        public static byte[] ValueToHexByteArray(Int16 value)
        {
            return Reverse(HexToArray(System.BitConverter.ToString(System.BitConverter.GetBytes(value)).Replace("-", "")));
        }

        public static byte[] ValueToHexByteArray(Int32 value)
        {
            return Reverse(HexToArray(System.BitConverter.ToString(System.BitConverter.GetBytes(value)).Replace("-", "")));
        }

        public static byte[] ValueToHexByteArray(UInt64 value)
        {
            return Reverse(HexToArray(System.BitConverter.ToString(System.BitConverter.GetBytes(value)).Replace("-", "")));
        }

        public static byte[] HexToArray(string value)
        {
            if (value.Length % 2 == 0)
            {
                var hex = new byte[value.Length / 2];
                for (int i = 0; i < value.Length; i += 2)
                {
                    hex[i / 2] = System.Convert.ToByte(value.Substring(i, 2), 16);
                }
                return hex;
            }
            return null;
        }

        public static List<string> ConvertDriverRfid(UInt64 driverId, bool isWiegand, string userId)
        {
            List<string> responseDatas = new List<string>();

            if (isWiegand)
            {
                driverId = WiegandToSGBrasSerial(driverId);
            }

            var driverLong = HexByteArrayToLong(Reverse(HexToArray(System.BitConverter.ToString(Convert.ValueToHexByteArray((int)driverId)).Replace("-", ""))));

            responseDatas.Add(Microsoft.VisualBasic.Conversion.Hex(driverId).PadLeft(16, '0'));
            responseDatas.Add(Microsoft.VisualBasic.Conversion.Hex(driverLong).PadLeft(16, '0'));

            return responseDatas;
        }

        public static UInt64 WiegandToSGBrasSerial(UInt64 wiegandDriverId)
        {
            var wiegand = wiegandDriverId.ToString().PadLeft(8, '0');

            var firstGroup = Int32.Parse(wiegand.Substring(0, 3));
            var secondGroup = Int32.Parse(wiegand.Substring(3, 5));

            var first = firstGroup.ToString("X2").PadLeft(4, '0');
            var second = secondGroup.ToString("X2").PadLeft(4, '0');
            return UInt64.Parse(first + second, System.Globalization.NumberStyles.HexNumber);
        }

        public static string ByteToHex(byte[] value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var hex = new StringBuilder();
            foreach (byte bytet in value)
            {
                hex.Append(System.Convert.ToString(bytet, 16).PadLeft(2, '0'));
            }

            return hex.ToString();
        }

        public static byte[] Reverse(byte[] data)
        {
            var reverse = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                reverse[i] = data[data.Length - 1 - i];
            }

            return reverse;
        }

        public static byte[] IncludeByteStuffing(byte[] data)
        {
            List<byte> byteList = new List<byte>();

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0x01 || data[i] == 0x04 || data[i] == 0x10)
                {
                    byteList.Add(0x10);
                    byteList.Add((byte)(0x20 + data[i]));
                }
                else
                {
                    byteList.Add(data[i]);
                }
            }

            return byteList.ToArray();
        }

        /// <summary>
        /// CRC16 CCITT (polinomio 0x1021, valor inicial 0x0000)
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] CRC16(byte[] data)
        {
            UInt16 crc = 0;
            for (int i = 0; i < data.Length; i++)
            {
                crc ^= (UInt16)(data[i] << 8);
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x8000) > 0)
                        crc = (UInt16)((crc << 1) ^ 0x1021);
                    else
                        crc <<= 1;
                }
            }

            return Reverse(BitConverter.GetBytes(crc));
        }
        public static string EncodeAsciiToBase64(string ascii)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(ascii));
        }
    }
}
