/*
 * Builds outgoing SMS texts and device command strings and records each one through a shared
 * outgoing-SMS proxy. The alert, billing and account methods format a Portuguese text. Most alert
 * methods look up the device by serial to get its provider name, and then all of them go through
 * AddToTheQueue, which passes a credit-check flag and the provider along. The device command path
 * is separate. GetSMSCommands turns a command type and the device's manufacturer and product into
 * zero or more command strings, and SendSMS or SendTransparentMessage records each one. For one
 * provider, they also push it straight through the simcard proxy. The five proxies are static
 * fields shared by every call.
 */
using _torveRen.Common;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Interfaces.General;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.General;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _torveRen.Data.Framework.Sms
{
    public static class Sender
    {
        /// <summary>
        /// Receives every message this class produces. The alert and notice texts arrive through
        /// AddToTheQueue, and device commands are added directly by the send methods.
        /// </summary>
        private static readonly IOutgoingSms outgoingSmsProxy = new OutgoingSmsProxy();
        private static readonly ISimcard simcardProxy = new SimcardProxy();
        private static readonly IDeviceCommand deviceCommandProxy = new DeviceCommandProxy();
        private static readonly DeviceProxy deviceProxy = new DeviceProxy();
        /// <summary>
        /// Used only by SendPanicMessage to read the panic name from the device's most recent
        /// message.
        /// </summary>
        private static readonly IDeviceMessageNew deviceMessageNewProxy = new DeviceMessageNewProxy(false);

        /// <summary>
        /// Alert methods pass doCheckCredit true and SmsCommand false. Billing, PIN and password
        /// texts pass false for both.
        /// </summary>
        public static void SendPanicMessage(Company company, string userId, string mobileNumber, DateTime dateTime, string serial = null)
        {
            // With no serial, or one no device holds, the device is null and the text goes out
            // without its name and provider, as in the alert methods below.
            Device device = deviceProxy.GetBySerialNumber(serial);

            // The panic name comes from the last device message that GetLast returns for the
            // device and dateTime. When there is no device or no message, the name is empty rather
            // than null.
            string panicName = (device != null ? deviceMessageNewProxy.GetLast(device.ID_String, dateTime, false, true) : null)?.PanicName ?? string.Empty;

            // The empty panic name leaves a double space after "Pânico", and a missing device
            // leaves the vehicle name blank.
            string message = $"Botão Pânico {panicName} acionado no veículo {device?.Name} em {dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm")}";
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendIgnitionOnMessage(Company company, string userId, string mobileNumber, DateTime dateTime, string serial = null)
        {
            Device device = deviceProxy.GetBySerialNumber(serial);

            // Unlike the panic text, a missing device shows "-" in place of the vehicle name.
            string message = $"Seu veículo {device?.Name ?? "-"} pode estar em movimento, favor verificar.";
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendEdnMessage(Company company, string userId, string mobileNumber, string deviceName, string ednName, string ednStatusName, DateTime dateTime, string address, string serial = null)
        {
            // Placeholder {4} comes second in the text. For example, ednName "Porta" with
            // ednStatusName "aberto" reads "Sensor 'Porta' aberto no veículo ...". The address is
            // appended after the date.
            string message = string.Format("Sensor '{0}' {4} no veículo {1} em {2}. {3}",
                                            ednName,
                                            deviceName,
                                            dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm"),
                                            address,
                                            ednStatusName);

            // The device here supplies only the provider, since the text uses the deviceName
            // argument. A missing device means the provider is null.
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendMovementMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            // The date is converted with ToLocal before formatting, like every alert that carries
            // a time. deviceName is used as given, so a null value leaves that part empty.
            string message = "Movimento indevido detectado no veículo " + deviceName + " em " +
                             dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendBatteryMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            // Same steps as the other alerts: build the text, look up the device by serial for its
            // provider, and queue it with the credit check on.
            string message = "Bateria do veículo " + deviceName + " foi desconectada em " + dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendRequestContact(Company company, string userId, string mobileNumber)
        {
            // Fixed text with no device lookup. The provider is null and no credit check is made.
            string message = "TORVEREN - Urgente: Prezado(a), estamos tentando entrar em contato para tratar de assunto de seu interesse. Ligar para (00) 0000-0000.";
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendJammerMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            // Uses the same formatting and provider lookup as the movement alert, with only the
            // wording changed.
            string message = "Possível Jammer (Queda brusca de sinal) detectado no veículo " + deviceName + " em " +
                             dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendGpsAnntenaMessage(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            string message = "Antena gps do veículo " + deviceName + " foi desconectada em " +
                             dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendAreaInsideMessage(Company company, string userId, string mobileNumber, string deviceName, string areaName, DateTime dateTime, string serial = null)
        {
            // The inside and outside area alerts differ only in "dentro" versus "fora"; the area
            // name goes between the vehicle and the date.
            string message = "Veículo " + deviceName + " está dentro da área de controle "
                             + areaName + " em " + dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendAreaOutsideMessage(Company company, string userId, string mobileNumber, string deviceName, string areaName, DateTime dateTime, string serial = null)
        {
            string message = "Veículo " + deviceName + " está fora da área de controle "
                             + areaName + " em " + dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendMaxIdlingTimeMessage(Company company, string userId, string mobileNumber, string deviceName, string idlingTime, string serial = null)
        {
            // idlingTime is appended exactly as the caller formatted it, and this alert carries no
            // date.
            string message = "Veículo " + deviceName + " excedeu tempo máximo com o motor ocioso " + idlingTime;
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendSpeedExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int maxSpeed, DateTime dateTime, string serial = null)
        {
            // maxSpeed is written as a plain integer, followed directly by "Km/h". For example, 80
            // gives "...velocidade máxima de 80Km/h em ...".
            string message = string.Format("Veículo {0} atingiu a velocidade máxima de {1}Km/h em {2}", deviceName, maxSpeed, dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm"));
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendRpmMovingExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int rpm, DateTime dateTime, string serial = null)
        {
            // The moving and stopped RPM alerts share this pattern, with the rpm integer shown in
            // parentheses before the date.
            string message = string.Format("Veículo {0} atingiu alta rotação em movimento ({1}Rpm) em {2}", deviceName, rpm, dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm"));
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendRpmStoppedExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int rpm, DateTime dateTime, string serial = null)
        {
            string message = string.Format("Veículo {0} atingiu alta rotação em ponto neutro ({1}Rpm) em {2}", deviceName, rpm, dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm"));
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendSpeedRpmExceedMessage(Company company, string userId, string mobileNumber, string deviceName, int speed, DateTime dateTime, string serial = null)
        {
            // The speed argument is not part of the text; only the vehicle name and date are
            // shown.
            string message = "Detecção de velocidade em ponto neutro (banguela) no veículo " + deviceName + " em " + dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendOutsideAllowedPeriod(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            // The composite format {1:dd/MM/yyyy HH:mm} yields the same pattern as the ToString
            // calls in the other alerts.
            string message = string.Format("Veículo {0} está ligado fora do período permitido em {1:dd/MM/yyyy HH:mm}", deviceName, dateTime.ToLocal());
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendAcceleration(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            // Same composite-format pattern as SendOutsideAllowedPeriod. Only the wording differs
            // between the acceleration and braking alerts.
            string message = string.Format("Veículo {0} excedeu limite de aceleração em {1:dd/MM/yyyy HH:mm}", deviceName, dateTime.ToLocal());
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendDeceleration(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            string message = string.Format("Veículo {0} excedeu limite de freada em {1:dd/MM/yyyy HH:mm}", deviceName, dateTime.ToLocal());
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendTemperature(Company company, string userId, string mobileNumber, string deviceName, DateTime dateTime, string serial = null)
        {
            // Uses the same steps as the concatenated alerts above, naming the temperature limit
            // of the cold chamber.
            string message = "Veículo " + deviceName + " excedeu limite de temperatura max/min da camara fria em " +
                             dateTime.ToLocal().ToString("dd/MM/yyyy HH:mm");
            Device device = deviceProxy.GetBySerialNumber(serial);
            AddToTheQueue(company, userId, mobileNumber, message, true, false, false, device?.ProviderName);
        }

        public static void SendBill(Company company, string userId, string mobileNumber, DateTime due, string value, string billetString)
        {
            // {0:d} formats the due date with the current culture's short date pattern and is not
            // converted with ToLocal. The billet line goes through Text.OnlyNumbers before it is
            // appended.
            string message = string.Format("Segue linha digitavel do boleto com vencimento {0:d} no valor de {1} -> {2}", due, value, Text.OnlyNumbers(billetString));
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendBillCharging(Company company, string userId, string mobileNumber, long billCode, string value)
        {
            // The billing notices take billCode as a long and value as text that is already
            // formatted. None of them check credit or look up a device.
            string message = string.Format("Nao identificamos o pagamento da fatura {0} no valor de {1}. Regularize a pendencia para evitar bloqueio de acesso ao sistema de rastreamento.", billCode, value);
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendBillPending(Company company, string userId, string mobileNumber, long billCode)
        {
            string message = string.Format("Nao identificamos o pagamento da fatura {0}. Regularize a pendencia para evitar bloqueio de acesso ao sistema de rastreamento.", billCode);
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendWarningBlock(Company company, string userId, string mobileNumber, long billCode)
        {
            // Like SendBillPending, with the fixed five-day notice added.
            string message = string.Format("Pagamento da fatura {0} nao identificado. Regularize a pendencia para evitar bloqueio de acesso ao sistema em 05 dias.", billCode);
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendPinMessage(Company company, string userId, string mobileNumber, string pin, DateTime dateTime)
        {
            // The PIN and its timestamp, converted with ToLocal, are sent as one line.
            string message = string.Format("Seu código de confirmação {0} em {1:dd/MM/yyyy HH:mm}", pin, dateTime.ToLocal());
            AddToTheQueue(company, userId, mobileNumber, message, false, false, false, null);
        }

        public static void SendPasswordMessage(Company company, string userId, string mobileNumber, string password, DateTime dateTime)
        {
            string message = "Sua nova senha é " + password;
            // Of the methods here, only this one passes the number through OnlyNumbers before
            // queueing; the others pass mobileNumber as received.
            AddToTheQueue(company, userId, mobileNumber.OnlyNumbers(), message, false, false, false, null);
        }

        public static async Task<List<string>> ResetDevice(Device device, string simCardMsisdn, string messageId)
        {
            // When GetSMSCommands has no RESET entry for the device's manufacturer, the list is
            // empty, so SendSMS sends nothing and returns that empty list.
            return await SendSMS(device, GetSMSCommands(device, EnumSendCommandsForTheDevice.RESET, simCardMsisdn), simCardMsisdn, messageId);
        }

        /// <summary>
        /// device must not be null, since its Manufacturer is read for every type. Manufacturer is
        /// stored as an int and compared with the enum values cast to int. Any type and
        /// manufacturer pair without a case returns an empty list, not an error.
        /// </summary>
        public static List<string> GetSMSCommands(Device device, EnumSendCommandsForTheDevice type, string simCardMsisdn)
        {
            List<string> commands = new List<string>();

            switch (type)
            {
                case EnumSendCommandsForTheDevice.ACC_RESET:
                    // Only one manufacturer has a command for this type, so every other device
                    // gets an empty list.
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.TELTONIKA:
                            commands.Add("user pass auto_calibrate:set");
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.RESET:
                    // Each manufacturer has its own command syntax. Some embed the device serial
                    // number, and some use a fixed prefix.
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            // The IsMaxPb flag picks a short command with no serial. Other devices
                            // of this manufacturer get two serial-bearing commands, queued in the
                            // order they are added.
                            if (device.IsMaxPb)
                            {
                                commands.Add("0000,reset");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",11");
                                commands.Add("0000," + device.SerialNumber + ",9");
                            }
                            break;

                        case (int)EnumManufacturer.SUNTECH:
                            // One product uses a bare "CMD;" form. Other products of this
                            // manufacturer get the model prefix from GetSTHeader, for example
                            // "ST300CMD;<serial>;02;Reboot" for a product that GetSTHeader does
                            // not list.
                            if (device.ID_Product.Equals((int)EnumProduct.STV300UMTS))
                            {
                                commands.Add("CMD;" + device.SerialNumber + ";03;03");
                            }
                            else
                            {
                                commands.Add(GetSTHeader(device) + "CMD;" + device.SerialNumber + ";02;Reboot");
                            }
                            break;

                        case (int)EnumManufacturer.TELTONIKA:
                            commands.Add("user pass cpureset");
                            break;

                        case (int)EnumManufacturer.Omnicomm:
                            commands.Add("bestpassword R");
                            break;

                        case (int)EnumManufacturer.Queclink:
                            commands.Add("REBOOT");
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.OUTPUT1_HIGH:
                    // The OUTPUT1_HIGH and OUTPUT1_LOW cases mirror each other: the same branches
                    // and flags, with only the final value in each string changed.
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            if (device.IsMaxPb)
                            {
                                commands.Add("0000,output 1 1");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",5,1");
                            }
                            break;

                        case (int)EnumManufacturer.SUNTECH:
                            if (device.ID_Product.Equals((int)EnumProduct.STV300UMTS))
                            {
                                commands.Add("CMD;" + device.SerialNumber + ";04;01");
                            }
                            else
                            {
                                commands.Add(GetSTHeader(device) + "CMD;" + device.SerialNumber + ";02;Enable1");
                            }
                            break;

                        case (int)EnumManufacturer.TELTONIKA:
                            // The product flag on the device picks between the three-position
                            // string and the single-value form.
                            if (device.IsTeltonika_FMx_1xx)
                            {
                                commands.Add("user pass setdigout 1??");
                            }
                            else
                            {
                                commands.Add("user pass setdigout 1");
                            }
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.OUTPUT1_LOW:
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            if (device.IsMaxPb)
                            {
                                commands.Add("0000,output 1 2");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",5,0");
                            }
                            break;

                        case (int)EnumManufacturer.SUNTECH:
                            if (device.ID_Product.Equals((int)EnumProduct.STV300UMTS))
                            {
                                commands.Add("CMD;" + device.SerialNumber + ";04;02");
                            }
                            else
                            {
                                commands.Add(GetSTHeader(device) + "CMD;" + device.SerialNumber + ";02;Disable1");
                            }
                            break;

                        case (int)EnumManufacturer.TELTONIKA:
                            if (device.IsTeltonika_FMx_1xx)
                            {
                                commands.Add("user pass setdigout 0??");
                            }
                            else
                            {
                                commands.Add("user pass setdigout 0");
                            }
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.OUTPUT2_HIGH:
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            // The short form requires both IsMaxPb and the MXT141 product here,
                            // while output 1 checks only IsMaxPb.
                            if (device.IsMaxPb && device.ID_Product == (int)EnumProduct.MXT141)
                            {
                                commands.Add("0000,output 2 1");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",5,,1");
                            }
                            break;

                        case (int)EnumManufacturer.SUNTECH:
                            commands.Add(GetSTHeader(device) + "CMD;" + device.SerialNumber + ";02;Enable2");
                            break;

                        case (int)EnumManufacturer.TELTONIKA:
                            // With the flag unset, output 2 has no command for this manufacturer
                            // and the list stays empty.
                            if (device.IsTeltonika_FMx_1xx)
                            {
                                commands.Add("user pass setdigout ?1?");
                            }
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.OUTPUT2_LOW:
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.MAXTRACK:
                            if (device.IsMaxPb && device.ID_Product == (int)EnumProduct.MXT141)
                            {
                                commands.Add("0000,output 2 2");
                            }
                            else
                            {
                                commands.Add("0000," + device.SerialNumber + ",5,,0");
                            }
                            break;

                        case (int)EnumManufacturer.SUNTECH:
                            commands.Add(GetSTHeader(device) + "CMD;" + device.SerialNumber + ";02;Disable2");
                            break;

                        case (int)EnumManufacturer.TELTONIKA:
                            if (device.IsTeltonika_FMx_1xx)
                            {
                                commands.Add("user pass setdigout ?0?");
                            }
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.OUTPUT3_HIGH:
                    // Output 3 exists for only one manufacturer, and only when the product flag is
                    // set.
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.TELTONIKA:
                            if (device.IsTeltonika_FMx_1xx)
                            {
                                commands.Add("user pass setdigout ??1");
                            }
                            break;
                    }
                    break;

                case EnumSendCommandsForTheDevice.OUTPUT3_LOW:
                    switch (device.Manufacturer)
                    {
                        case (int)EnumManufacturer.TELTONIKA:
                            if (device.IsTeltonika_FMx_1xx)
                            {
                                commands.Add("user pass setdigout ??0");
                            }
                            break;
                    }
                    break;
            }

            return commands;
        }

        /// <summary>
        /// Returns the model prefix put in front of "CMD;" for one manufacturer. Any product not
        /// matched below keeps the default "ST300".
        /// </summary>
        public static string GetSTHeader(Device device)
        {
            string str = "ST300";
            switch (device.ID_Product)
            {
                case (int)EnumProduct.ST4310U:
                    str = "ST419";
                    break;

                case (int)EnumProduct.ST319:
                    str = "ST390";
                    break;

                case (int)EnumProduct.ST410:
                    str = "ST410";
                    break;

                default:
                    break;
            }

            return str;
        }

        public static void SetupVodafoneApn(string mobileNumber, string serial, EnumManufacturer manufacturer)
        {
            string msg;

            // Only two manufacturers are supported. Any other value throws before the device
            // lookup or queueing happens.
            switch (manufacturer)
            {
                case EnumManufacturer.MAXTRACK:
                    msg = "0000," + serial + ",2,1,m2m.vodafone.br,,,ip1.tracking.example,4001,ip1.tracking.example,4001";
                    break;

                case EnumManufacturer.SUNTECH:
                    msg = "ST300NTW;" + serial + ";02;1;m2m.vodafone.br;;;ip1.tracking.example;4003;ip1.tracking.example;4003;;";
                    break;

                default:
                    throw new Exception(string.Format("EnumManufacturer not found: {0}", manufacturer));
            }
            // serial must belong to a stored device, because ProviderName is read from the result
            // without a null check.
            Device device = deviceProxy.GetBySerialNumber(serial);

            // Company and user are null, no credit check is made, and SmsCommand is true, so the
            // text is recorded as a device command.
            AddToTheQueue(null, null, mobileNumber, msg, false, false, true, device.ProviderName);
        }

        public static void SetSvcSuntech(string mobileNumber, string serialNumber, int speed)
        {
            // speed fills the fifth field of a fixed field list. For example, speed 80 gives
            // "ST300SVC;<serial>;02;1;80;2;0;...". The provider argument is left at its default of
            // null.
            AddToTheQueue(null, null, mobileNumber, string.Format("ST300SVC;{0};02;1;{1};2;0;0;0;1;0;1;0;0;0;0", serialNumber, speed), false, false, true);
        }

        /// <summary>
        /// Callers decide doCheckCredit and SmsCommand. appendSignature, when true, needs a
        /// non-null company because company.Name is read. The last argument to Add is false on this
        /// path; only the direct-send branches below pass true.
        /// </summary>
        private static void AddToTheQueue(Company company, string userId, string mobileNumber, string message, bool doCheckCredit, bool appendSignature = true, bool SmsCommand = false, string provider = null)
        {
            if (appendSignature)
            {
                message = company.Name + ": " + message.TrimEnd('.');
            }
            outgoingSmsProxy.Add(userId, mobileNumber, message, doCheckCredit, SmsCommand, provider, false);
        }

        /// <summary>
        /// Nothing is recorded unless the device has an ICCID and a simcard with an MSISDN is found
        /// for it. Either way, the input text is returned unchanged, so the return value does not
        /// show whether anything was sent.
        /// </summary>
        public static async Task<string> SendTransparentMessage(Device device, string SMSMessage, string messageId)
        {
            if (device?.ICCID != null)
            {
                // Every 'F' is removed from the ICCID before the lookup. For example, "8955...F"
                // becomes "8955...", and the result is trimmed.
                var simcard = simcardProxy.Get(device.ICCID.Replace("F", string.Empty)?.Trim());
                if (simcard?.Msisdn != null)
                {
                    // For this one provider, the message is recorded with the final flag true and
                    // also handed to the simcard proxy for immediate sending, which is awaited.
                    // Every other provider is only recorded, with the flag false.
                    if (device.ProviderName == "ESEYE")
                    {
                        var smsList = new List<string> { SMSMessage };
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simcard.Msisdn, SMSMessage, false, true, device.ProviderName, true);
                        await simcardProxy.SendToEseye(smsList, simcard.Msisdn, messageId);
                    }
                    else
                    {
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simcard.Msisdn, SMSMessage, false, true, device.ProviderName, false);
                    }
                }
            }

            return SMSMessage;
        }

        /// <summary>
        /// Each command is sent only when the device has an ICCID and simCardMsisdn has at least 10
        /// characters; otherwise the command is skipped without error. The input list is returned
        /// as received, whatever was sent.
        /// </summary>
        public static async Task<List<string>> SendSMS(Device device, List<string> SMSCommands, string simCardMsisdn, string messageId)
        {
            foreach (var command in SMSCommands)
            {
                // These conditions do not change inside the loop, so either every command goes out
                // or none does.
                if (device?.ICCID != null && simCardMsisdn != null && simCardMsisdn.Length >= 10)
                {
                    if (device.ProviderName == "ESEYE")
                    {
                        var smsList = new List<string> { command };
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simCardMsisdn, command, false, true, device.ProviderName, true);
                        // The direct sends are awaited one at a time, so commands reach the
                        // simcard proxy in list order, for example both reset commands in the
                        // order GetSMSCommands added them.
                        await simcardProxy.SendToEseye(smsList, simCardMsisdn, messageId);
                    }
                    else
                    {
                        // This branch records a null provider, whereas SendTransparentMessage
                        // records device.ProviderName for the same case.
                        outgoingSmsProxy.Add(device.ID_User.ToString(), simCardMsisdn, command, false, true, null, false);
                    }
                }
            }

            return SMSCommands;
        }
    }
}
