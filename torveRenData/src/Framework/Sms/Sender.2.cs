/*
 * Builds Portuguese SMS texts for vehicle alerts, billing notices, PINs and passwords, and queues
 * each one through AddToTheQueue into the outgoing SMS store. It also composes device command
 * strings for each manufacturer and command type in GetSMSCommands, which SendSMS then records
 * and, for one provider, also pushes at once. Most alert methods look up the device by serial only
 * to pass its provider name along with the message. All proxies are static instances shared by
 * every caller.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Interfaces.General;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.General;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;

namespace _torveRen.Data.Framework.Sms
{
    public static class Sender
    {
        /// <summary>
        /// Every queued SMS, whether alert text or device command, ends up in a call to this
        /// proxy's Add.
        /// </summary>
        private static readonly IOutgoingSms outgoingSmsProxy = new OutgoingSmsProxy();
        private static readonly ISimcard simcardProxy = new SimcardProxy();
        private static readonly IDeviceCommand deviceCommandProxy = new DeviceCommandProxy();
        private static readonly DeviceProxy deviceProxy = new DeviceProxy();
        private static readonly IDeviceMessageNew deviceMessageNewProxy = new DeviceMessageNewProxy(false);

        /// <summary>
        /// Looks up the device and then its last message at dateTime, and takes the panic name from
        /// that message. With no device, both the panic name and the vehicle name are empty in the
        /// text.
        /// </summary>
        public static void SendPanicMessage(Company company, string userId, string mobileNumber, DateTime dateTime, string serial = null)
        {
            var device = deviceProxy.GetBySerialNumber(serial);
            var lastData = device != null ? deviceMessageNewProxy.GetLast(device.ID_String, dateTime,false,true) : null;

            // A null last message or a null panic name becomes an empty string, which leaves a
            // double space in the text.
            var panicIdentifier = lastData?.PanicName??string.Empty;
            var message = $"Botão Pânico {panicIdentifier} acionado no veículo {device?.Name} em {DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm")}";
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendIgnitionOnMessage(Company company, string userId, string mobileNumber, DateTime dateTime, string serial = null)
        {
            var device = deviceProxy.GetBySerialNumber(serial);
            // Falls back to "-" when no device matches the serial, unlike the other alerts, which
            // interpolate the null name as empty.
            var message = $"Seu veículo {device?.Name??"-"} pode estar em movimento, favor verificar.";
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendEdnMessage(Company company, string userId, string mobileNumber, string deviceName, string ednName, string ednStatusName,  DateTime dateTime, string address, string serial = null)
        {
            // The placeholders are out of parameter order: {4} is the status, placed after the
            // sensor name, and {3} appends the address at the end.
            var message = string.Format("Sensor '{0}' {4} no veículo {1} em {2}. {3}", ednName, deviceName, 
                DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm"),
                address,ednStatusName);
            // The text is built from the deviceName argument. The device lookup only supplies the
            // provider name, which is null when the serial is null or unknown.
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendMovementMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = "Movimento indevido detectado no veículo " + deviceName + " em " + DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendBatteryMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = "Bateria do veículo " + deviceName + " foi desconectada em " + DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        /// <summary>
        /// A fixed text with no credit check and no provider. The company is passed along but is
        /// not read, because appendSignature is false.
        /// </summary>
        public static void SendRequestContact(Company company, string userId, string mobileNumber)
        {
            var message = "TORVEREN - Urgente: Prezado(a), estamos tentando entrar em contato para tratar de assunto de seu interesse. Ligar para (00) 5555-0100.";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendJammerMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = "Possível Jammer (Queda brusca de sinal) detectado no veículo " + deviceName + " em " + DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendGpsAnntenaMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = "Antena gps do veículo " + deviceName + " foi desconectada em " + DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }
       
        public static void SendAreaInsideMessage(Company company, string userId, string mobileNumber, string deviceName, string areaName, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} está dentro da área de controle {areaName} em {DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm")}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendAreaOutsideMessage(Company company, string userId, string mobileNumber, string deviceName, string areaName, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} está fora da área de controle {areaName} em {DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm")}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendMaxIdlingTimeMessage(Company company, string userId, string mobileNumber, string deviceName, string idlingTime, string serial = null)
        {
            var message = $"Veículo {deviceName} excedeu tempo máximo com o motor ocioso {idlingTime}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendSpeedExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int maxSpeed, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} atingiu a velocidade máxima de {maxSpeed}Km/h em {DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm")}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendRpmMovingExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int rpm, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} atingiu alta rotação em movimento ({rpm}Rpm) em {DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm")}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendRpmStoppedExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int rpm, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} atingiu alta rotação em ponto neutro ({rpm}Rpm) em {DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm")}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }
         
        public static void SendSpeedRpmExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int speed, DateTime dateTime, string serial = null)
        {
            var message = "Detecção de velocidade em ponto neutro (banguela) no veículo " + deviceName + " em " + DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }
        public static void SendOutsideAllowedPeriod(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} está ligado fora do período permitido em {DateTimeUtil.ToLocal(dateTime):dd/MM/yyyy HH:mm}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendAcceleration(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} excedeu limite de aceleração em {DateTimeUtil.ToLocal(dateTime):dd/MM/yyyy HH:mm}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendDeceleration(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = $"Veículo {deviceName} excedeu limite de freada em {DateTimeUtil.ToLocal(dateTime):dd/MM/yyyy HH:mm}";
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }



        public static void SendTemperature(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            var message = "Veículo " + deviceName + " excedeu limite de temperatura max/min da camara fria em " + DateTimeUtil.ToLocal(dateTime).ToString("dd/MM/yyyy HH:mm");
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        /// <summary>
        /// Keeps only the digits of the billet string, and formats the due date with the short date
        /// pattern of the current culture.
        /// </summary>
        public static void SendBill(Company company, string userId, string mobileNumber, DateTime due, string value, string billetString)
        {
            var message = $"Segue linha digitavel do boleto com vencimento {due:d} no valor de {value} -> {billetString.OnlyNumbers()}";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }
        /// <summary>
        /// The billing notices below are queued without a credit check and without a provider.
        /// </summary>
        public static void SendBillCharging(Company company, string userId, string mobileNumber, long billCode, string value)
        {
            var message = $"Nao identificamos o pagamento da fatura {billCode} no valor de {value}. Regularize a pendencia para evitar bloqueio de acesso ao sistema de rastreamento.";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendBillPending(Company company, string userId, string mobileNumber, long billCode)
        {
            var message = $"Nao identificamos o pagamento da fatura {billCode}. Regularize a pendencia para evitar bloqueio de acesso ao sistema de rastreamento.";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }
        public static void SendWarningBlock(Company company, string userId, string mobileNumber, long billCode)
        {
            var message = $"Pagamento da fatura {billCode} nao identificado. Regularize a pendencia para evitar bloqueio de acesso ao sistema em 05 dias.";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        /// <summary>
        /// The timestamp is converted to local time before formatting, the same as in the alert
        /// texts.
        /// </summary>
        public static void SendPinMessage(Company company, string userId, string mobileNumber, string pin, DateTime dateTime)
        {
            var message = $"Seu código de confirmação {pin} em {DateTimeUtil.ToLocal(dateTime):dd/MM/yyyy HH:mm}";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }
        public static void SendPasswordMessage(Company company, string userId, string mobileNumber, string password, DateTime dateTime)
        {
            var message = $"Sua nova senha é " + password;
            // Only this method strips non-digits from the number before queuing. The dateTime
            // argument is not used in the text.
            AddToTheQueue(company, userId, mobileNumber.OnlyNumbers(), message, false, false, false, null);
        }

        /// <summary>
        /// Builds the reset commands for the device and sends them. An unsupported manufacturer
        /// yields an empty list, so nothing is sent.
        /// </summary>
        public static async Task<List<string>> ResetDevice(Device device, string simCardMsisdn, string messageId)
        {
            return await SendSMS(device, GetSMSCommands(device, EnumSendCommandsForTheDevice.ResetDevice, simCardMsisdn), simCardMsisdn, messageId);
        }

        /// <summary>
        /// Maps a command type to the manufacturer's SMS strings. Each matching branch returns its
        /// list at once, and every unmatched case breaks out to return an empty list. Callers must
        /// pass a non-null device, since Manufacturer is read without a check.
        /// </summary>
        public static List<string> GetSMSCommands(Device device, EnumSendCommandsForTheDevice type, string simCardMsisdn)
        {
            var SMSCommands = new List<string>();

            switch (type)
            {
                case EnumSendCommandsForTheDevice.AutoCalibrate:
                    // Manufacturer is compared against the enum's integer value, so it is boxed
                    // and compared with Equals rather than ==.
                    if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        SMSCommands.Add($"user pass auto_calibrate:set");
                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.ResetDevice:

                    if (device.Manufacturer.Equals((int)EnumManufacturer.Concox))
                    {
                        // One short command for IsMaxPb devices. Other devices get two
                        // serial-addressed commands, which are sent in this order.
                        if (device.IsMaxPb)
                        {
                            SMSCommands.Add($"0000,reset");
                        }
                        else
                        {
                            SMSCommands.Add($"0000,{device.SerialNumber},11");
                            SMSCommands.Add($"0000,{device.SerialNumber},9");
                        }

                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Suntech))
                    {
                        // Product 84 uses a format with no model header. Every other product of
                        // this manufacturer is prefixed by GetSTHeader.
                        if(device.ID_Product.Equals(84))
                            SMSCommands.Add($"CMD;{device.SerialNumber};03;03");
                        else
                            SMSCommands.Add($"{GetSTHeader(device)}CMD;{device.SerialNumber};02;Reboot");

                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        SMSCommands.Add($"user pass cpureset");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Tracker))
                    {
                        SMSCommands.Add($"bestpassword R");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.RuptelaWithUSrc))
                    {
                        SMSCommands.Add($"REBOOT");
                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.ActiveOutput1:

                    if (device.Manufacturer.Equals((int)EnumManufacturer.Concox))
                    {
                        if (device.IsMaxPb)
                            SMSCommands.Add($"0000,output 1 1");
                        else
                            SMSCommands.Add($"0000,{device.SerialNumber},5,1");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Suntech))
                    {
                        if (device.ID_Product.Equals(84))
                        {
                            SMSCommands.Add($"CMD;{device.SerialNumber};04;01");
                        }
                        else
                        {
                            SMSCommands.Add($"{GetSTHeader(device)}CMD;{device.SerialNumber};02;Enable1");
                        }
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        // FMx_1xx devices take a three-position argument. Other models of this
                        // manufacturer get a single digit.
                        if (device.IsTeltonika_FMx_1xx)
                            SMSCommands.Add($"user pass setdigout 1??");
                        else
                            SMSCommands.Add($"user pass setdigout 1");
                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.DesactiveOutput1:
                    if (device.Manufacturer.Equals((int)EnumManufacturer.Concox))
                    {
                        if (device.IsMaxPb)
                            SMSCommands.Add($"0000,output 1 2");
                        else
                            SMSCommands.Add($"0000,{device.SerialNumber},5,0");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Suntech))
                    {
                        if (device.ID_Product.Equals(84))
                        {
                            SMSCommands.Add($"CMD;{device.SerialNumber};04;02");
                        }
                        else
                        {
                            SMSCommands.Add($"{GetSTHeader(device)}CMD;{device.SerialNumber};02;Disable1");
                        }
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        if (device.IsTeltonika_FMx_1xx)
                            SMSCommands.Add($"user pass setdigout 0??");
                        else
                            SMSCommands.Add($"user pass setdigout 0");

                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.ActiveOutput2:
                    if (device.Manufacturer.Equals((int)EnumManufacturer.Concox))
                    {
                        // The short form needs both IsMaxPb and product 22. Any other device,
                        // IsMaxPb or not, gets the serial form, where the doubled comma leaves the
                        // first output field empty.
                        if (device.IsMaxPb && device.ID_Product == 22)
                            SMSCommands.Add($"0000,output 2 1");
                        else
                            SMSCommands.Add($"0000,{device.SerialNumber},5,,1");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Suntech))
                    {
                        SMSCommands.Add($"{GetSTHeader(device)}CMD;{device.SerialNumber};02;Enable2");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        // A device of this manufacturer that is not FMx_1xx still reaches the
                        // return, with an empty list, so no command is sent for output 2 or output
                        // 3.
                        if (device.IsTeltonika_FMx_1xx)
                            SMSCommands.Add($"user pass setdigout ?1?");
                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.DesactiveOutput2:
                    if (device.Manufacturer.Equals((int)EnumManufacturer.Concox))
                    {
                        if (device.IsMaxPb && device.ID_Product == 22)
                            SMSCommands.Add($"0000,output 2 2");
                        else
                            SMSCommands.Add($"0000,{device.SerialNumber},5,,0");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Suntech))
                    {
                        SMSCommands.Add($"{GetSTHeader(device)}CMD;{device.SerialNumber};02;Disable2");
                        return SMSCommands;
                    }
                    else if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        if (device.IsTeltonika_FMx_1xx)
                            SMSCommands.Add($"user pass setdigout ?0?");
                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.ActiveOutput3:
                    // Only one manufacturer supports output 3. For all others the switch breaks
                    // and the list comes back empty.
                    if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        if (device.IsTeltonika_FMx_1xx)
                            SMSCommands.Add($"user pass setdigout ??1");
                        return SMSCommands;
                    }
                    break;
                case EnumSendCommandsForTheDevice.DesactiveOutput3:
                    if (device.Manufacturer.Equals((int)EnumManufacturer.Teltonika))
                    {
                        if (device.IsTeltonika_FMx_1xx)
                            SMSCommands.Add($"user pass setdigout ??0");
                        return SMSCommands;
                    }
                    break;
            }

            // Reached for any command type the switch does not handle, or for any manufacturer
            // with no matching branch.
            return SMSCommands;
        }

        /// <summary>
        /// Picks the model prefix from the product id, for example product 41 gives "ST419", so a
        /// disable-output-1 command reads "ST419CMD;&lt;serial&gt;;02;Disable1". Unlisted products
        /// default to "ST300".
        /// </summary>
        public static string GetSTHeader(Device device)
        {
            string prefix = "ST300";
            switch (device.ID_Product)
            {
                case 18:
                    prefix = "ST390";
                    break;
                case 41:
                    prefix = "ST419";
                    break;
                case 431:
                    prefix = "ST410";
                    break;
                default:
                    break;
            }
            return prefix;
        }

        /// <summary>
        /// Builds an APN and server setup command for one of two manufacturers and queues it as an
        /// SMS command with no credit check. Any other manufacturer throws before a device lookup
        /// or queue write takes place.
        /// </summary>
        public static void SetupVodafoneApn(string mobileNumber, string serial, EnumManufacturer manufacturer)
        {
            string message;
            switch (manufacturer)
            {
                case EnumManufacturer.Concox:
                    message = "0000," + serial + ",2,1,m2m.vodafone.br,,,ip1.telemetry.example,4001,ip1.telemetry.example,4001";
                    break;
                case EnumManufacturer.Suntech:
                    message = "ST300NTW;" + serial + ";02;1;m2m.vodafone.br;;;ip1.telemetry.example;4003;ip1.telemetry.example;4003;;";
                    break;
                default:
                    throw new Exception($"EnumManufacturer not found: {manufacturer}");
            }

            // ProviderName is read directly, so the serial must match an existing device.
            var device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(null, null, mobileNumber, message, false, false, true, device.ProviderName);
        }

        /// <summary>
        /// Queues a configuration command with the speed placed in the fifth field. It has no
        /// company and no user, is flagged as a command, and uses the default null provider.
        /// </summary>
        public static void SetSvcSuntech(string mobileNumber, string serialNumber, int speed)
        {
            AddToTheQueue(null, null, mobileNumber, $"ST300SVC;{serialNumber};02;1;{speed};2;0;0;0;1;0;1;0;0;0;0", false, false, true);
        }

        
        /// <summary>
        /// Single path into the outgoing SMS store for the text methods above. doCheckCredit is
        /// true for vehicle alerts and false for billing, PIN, password and command messages.
        /// </summary>
        private static void AddToTheQueue(Company company, string userId, string mobileNumber, string message, bool doCheckCredit, bool appendSignature = true, bool SmsCommand = false, string provider = null)
        {
            // Signing reads company.Name, so a caller that sets appendSignature to true must pass
            // a company. Example: company "X" with "Hello." gives "X: Hello", because trailing
            // periods are trimmed.
            if (appendSignature)
            {
                message = company.Name + ": " + message.TrimEnd('.');
            }
            outgoingSmsProxy.Add(userId, mobileNumber, message, doCheckCredit, SmsCommand, provider);
        }

        /// <summary>
        /// Sends free text to the device's SIM. The number comes from the simcard record found by
        /// ICCID, not from a caller argument. The text is returned unchanged even when nothing was
        /// sent, for example when there is no ICCID or the simcard has no Msisdn.
        /// </summary>
        public static async Task<string> SendTransparentMessage(Device device, string SMSMessage, string messageId)
        {
            if (device?.ICCID != null)
            {
                // Every 'F' in the ICCID is removed and the result is trimmed before the lookup.
                // Example: "8955...123F" becomes "8955...123".
                var simcard = simcardProxy.Get(device.ICCID.Replace("F", string.Empty)?.Trim());
                if (simcard?.Msisdn != null)
                {
                    // For this provider the message is recorded with an extra trailing flag and
                    // then pushed at once with SendToEseye. The record is written before the
                    // awaited push, so it stays stored even if the push throws.
                    if (device.ProviderName == "ESEYE")
                    {
                        List<string> send = new List<string>() { SMSMessage };
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simcard.Msisdn, SMSMessage, false, true, device.ProviderName, true);
                        await simcardProxy.SendToEseye(send, simcard.Msisdn, messageId);

                    }
                    else
                    {
                        // Other providers only get the stored record, and the device's provider
                        // name is kept with it.
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simcard.Msisdn, SMSMessage, false, true, device.ProviderName);
                    }
                }
            }

            return SMSMessage;
        }
        /// <summary>
        /// Sends each command in order and returns the same list it was given, whether or not
        /// anything was sent.
        /// </summary>
        public static async Task<List<string>> SendSMS(Device device, List<string> SMSCommands, string simCardMsisdn, string messageId)
        {
            foreach (var message in SMSCommands)
            {
                // Checked for each command: without an ICCID, or with a number that is null or
                // shorter than 10 characters, each command is skipped silently.
                if (device?.ICCID != null && simCardMsisdn != null && simCardMsisdn.Length >= 10)
                {
                    if (device.ProviderName == "ESEYE")
                    {
                        List<string> send = new List<string>() { message };
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simCardMsisdn, message, false, true, device.ProviderName, true);
                        await simcardProxy.SendToEseye(send, simCardMsisdn, messageId);
                        
                    }
                    else
                    {
                        // Unlike SendTransparentMessage, this branch stores a null provider
                        // instead of the device's provider name.
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simCardMsisdn, message, false, true, null);
                    }
                }
            }
            return SMSCommands;
        }
    }
}
