/*
 * Uploads a device's driver list as a driver library to an external command service over HTTP. It
 * collects driver button codes and adds a second, converted form of each numeric code. It builds
 * the JSON request body by hand and posts it. When the service answers with a library id and the
 * device is one of four Maxtrack products, it queues a command telling the device to load that
 * library. It returns false only when no id comes back.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Tracking.Command.Protocols;
using _torveRen.Common.Utilities;
using _torveRen.Setup.Configuration.Sections;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static _torveRen.Common.Log.Logger;

namespace _torveRen.Common.Tracking.Command
{
    public static class CommonCommands
    {

        /// <summary>
        /// Returns true whenever the service returns an id, whether or not a device command was
        /// queued. int.Parse on that id throws out of the method if the id is not an integer.
        /// </summary>
        public static bool SendMXTDriverLibrary(List<DeviceDriver> deviceDrivers, List<Domain.Driver> drivers, Domain.Device device, bool antiTheftByDriver = false, string visitor = null)
        {
            var iButtons = new List<string>();

            var fileName = device.NameFormatted;

            // antiTheftByDriver switches the source of codes from the drivers list to the
            // device-driver links.
            if (antiTheftByDriver)
            {
                iButtons = deviceDrivers.Select(x => x.ButtonId).ToList();
            }
            else
            {
                iButtons = drivers.Select(x => x.iButton).ToList();
            }
            // Codes that are null, empty or shorter than four characters are dropped before any
            // conversion.
            iButtons.RemoveAll(s => string.IsNullOrEmpty(s));
            iButtons.RemoveAll(x => x.Length < 4);
            
            var api = Encoding.UTF8.GetBytes("/msg/max_pb/add_driver_library");
            // Opens the request body up to the start of userList. Entries are appended to it in
            // the loop below, and the array and object are closed after the loop.
            var phrase = $"{{ " +
                $"\"auth\":{{" +
                $" \"applicationId\": \"{DenoxSettings.AppId}\"," +
                $"\"applicationToken\":\"{DenoxSettings.AppToken}\"," +
                $"\"customerId\":0," +
                $"\"firmwareVersion\":\"\"," +
                $"\"partnerId\":0," +
                $"\"userId\":0}}," +
                $"\"companyId\":{DenoxSettings.CompanyId}," +
                $"\"fileName\":\"{fileName}\"," +
                $"\"serial\":\"\",{"\"userList\": ["}";

            // Each code that parses as a UInt32 also gets a derived value from the Convert helper
            // chain ending in HexByteArrayToLong. That value is appended after the originals, so
            // the upload holds both forms. Codes that do not fit a UInt32 keep only their original
            // form.
            var UserCodesInverted = new List<string>();
            foreach (var item in iButtons)
            {
                UInt32 val = 0;
                if (UInt32.TryParse(item, out val))
                {
                    var label = _torveRen.Common.Utilities.Convert.HexByteArrayToLong(_torveRen.Common.Utilities.Convert.Reverse(_torveRen.Common.Utilities.Convert.HexToArray(BitConverter.ToString(_torveRen.Common.Utilities.Convert.ValueToHexByteArray((int)val)).Replace("-", ""))));
                    UserCodesInverted.Add(label.ToString());
                }
            }
            iButtons.AddRange(UserCodesInverted);

            // Every entry except the one at the last index ends with a comma. An id that fails
            // long.Parse is logged and skipped, and nothing is written for it.
            for (var index = 0; index < iButtons.Count; index++)
            {
                var id = iButtons[index];
                try
                {
                    long parsedId = long.Parse(id);
                    if (index == iButtons.Count - 1)
                    {
                        phrase += "{" +
                        $"\"loginType\": 2, " +
                        $"\"userCode\": \"{id}\", " +
                        $"\"userId\": {parsedId}, " +
                        $"\"userPassword\": \" \", " +
                        $"\"userType\": 0" +
                        " }";
                    }
                    else
                    {
                        phrase += "{" +
                        $"\"loginType\": 2, " +
                        $"\"userCode\": \"{id}\", " +
                        $"\"userId\": {parsedId}, " +
                        $"\"userPassword\": \" \", " +
                        $"\"userType\": 0" +
                        " },";
                    }
                }
                catch (Exception ex)
                {
                    Logger.CaptureException(ex, LogLevel.ERROR, Application.WEB_APP);
                }
            }
            phrase += "]}";
            // The request path is taken back out of the UTF-8 bytes built above and appended to
            // the fixed command host.
            var client = new RestClient($"https://command.denox.com.br{System.Text.Encoding.UTF8.GetString(api)}");
            var request = new RestRequest();
            request.Method = Method.Post;
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", phrase, ParameterType.RequestBody);

            // Null or non-JSON content throws and is logged, and empty content deserializes to
            // null; either way google has no id and the method returns false.
            ResponseId google = null;
            try
            {
                google = JsonConvert.DeserializeObject<ResponseId>(client.Execute(request).Content);
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, LogLevel.ERROR, Application.WEB_APP);
            }
            if (google?.Id != null)
            {
                var idDriver = google.Id;
                // The device command is queued only for these four product ids, the same set the
                // factory maps to the protobuf encoder. Other devices get the library uploaded but
                // receive no load command.
                if (device.ID_Product == (int)EnumProductIdMaxtrack.LITE ||
                    device.ID_Product == (int)EnumProductIdMaxtrack.PLUS ||
                    device.ID_Product == (int)EnumProductIdMaxtrack.MAX ||
                    device.ID_Product == (int)EnumProductIdMaxtrack.LITE_PRO)
                {

                    var command = new CommandProtocolFactory(device).GetProtocol();
                    // The service's id and file type 16 go into SetLibraryinDevice. The visitor is
                    // passed as the packet's user id, and the source takes its default.
                    new CommandManager().Create(command.SetLibraryinDevice(int.Parse(idDriver), 16), visitor);

                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Receives only the "id" field of the service's JSON reply. Other fields are ignored.
        /// </summary>
        private class ResponseId
        {
            [JsonProperty("id")]
            public string Id { get; set; }
        }
    }
}
