using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace _torveRen.Common.Gateway;

/// <summary>
/// Builds form-encoded requests to the tracker instruction server and the data API, and turns the
/// JSON replies into typed records.
/// </summary>
public class JimiApi
{
    // jimi api url
    private readonly string urlApi;
    // tracker api url
    private readonly string urlInstruct;

    // gateway settings
    private readonly JsonSerializerSettings jsonDecodeSettings;
    // video server host
    private readonly string iothubServerAddress;
    // video upload server host
    private readonly string uploadAddress;

    public JimiApi()
    {
        urlApi = "http://jimi-api.example:9080";
        urlInstruct = "http://tracker-instruction-server.example:10088";
        iothubServerAddress = "jimi-iothub-media.example";
        uploadAddress = "jimi-upload.example";
            
        // custom serialization behaviour
        jsonDecodeSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            DateFormatString = "yyyy-MM-dd HH:mm:ss",
        };
    }

    /// <summary>
    /// A new RestClient is built on every call. The response is returned whatever its status, so
    /// failures show up only as empty or unexpected Content for the caller to parse.
    /// </summary>
    private RestResponse Do(string url, Method operation, string? endpoint,
        Dictionary<string, string>? parameters = null)
    {
        var client = new RestClient(url);
        // A null endpoint becomes an empty path, so the request goes to the base url itself.
        var request = new RestRequest(endpoint ?? "", operation);
        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

        if (parameters != null)
        {
            foreach (var kvp in parameters)
            {
                // Each pair is added as a request parameter; with Get the endpoints here receive
                // them in the query string, with Post as form fields.
                request.AddParameter(kvp.Key, kvp.Value);
            }
        }

        return client.Execute(request);
    }

    // sends a JimiGeneralCommand to a given device 
    public JimiInstructionResponse JimiGeneralCommand(string deviceImei, string cmdContent, string? proNo = null,
        int? serverFlagId = default)
    {
        // When no protocol number is given, 128 is used; the plain-text commands such as RTMP,
        // REPLAYLIST, FILELIST and VIDEOUPLOAD rely on this.
        proNo ??= "128";

        var platform = "web";
        var requestId = 6;
        var cmdType = "normallns";
        var offlineFlag = true;
        var token = "123";
        var sync = true;
        
        // The default id is only the millisecond part of the current time, 0 to 999, so two
        // commands sent 1000 ms apart, or in the same millisecond, get the same id.
        serverFlagId ??= DateTime.Now.Millisecond;
        
        // Every value is sent as text; booleans are lower-cased to "true" or "false" because
        // bool.ToString gives "True".
        var parameters = new Dictionary<string, string>
        {
            { "deviceImei", deviceImei },
            { "serverFlagId", serverFlagId.ToString() },
            { "platform", platform },
            { "proNo", proNo.ToString() },
            { "requestId", requestId.ToString() },
            { "cmdType", cmdType },
            { "offlineFlag", offlineFlag.ToString().ToLower() },
            { "token", token },
            { "cmdContent", cmdContent },
            { "sync", sync.ToString().ToLower() },
        };

        var result = Do(urlInstruct, Method.Post, "api/device/sendInstruct", parameters);
        // Empty Content deserializes to null, so callers can get null back instead of a response
        // object.
        return JsonConvert.DeserializeObject<JimiInstructionResponse>(result.Content ?? string.Empty, jsonDecodeSettings);
    }

    // sets a terminal parameter
    public JimiInstructionResponse JimiSetTerminalParameter(string deviceImei, int paramNumber, string value)
    {
        // command type for terminal parameter
        var proNo = "33027";

        // send a single command parameter
        var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { paramNumber.ToString(), value }
        });

        // Example: paramNumber 5 with value "10" sends cmdContent {"5":"10"} under protocol 33027.
        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    // 37120 (Device Photo)
    // Performs the vehicle-mounted camera to take pictures and return download
    // address, the problem is the parameters have many variants by different
    // TerminalModel, QueryObject, PhotoPosition(You can query the params by
    // ProNo:37121)
    public JimiInstructionResponse JimiPhotoShoot(string deviceImei, int channel, string photoCmd,
        string timeInterval, string saveFlag, string resolution, string quality, string light, string contrast,
        string saturability, string chroma)
    {
        // This sends protocol 34817, not the 37120 named in the comment above.
        var proNo = "34817";
        var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "channel", channel.ToString() },
            { "photoCmd", photoCmd },
            { "timeInterval", timeInterval },
            { "saveFlag", saveFlag },
            { "resolution", resolution },
            { "quality", quality },
            { "light", light },
            { "contrast", contrast },
            { "saturability", saturability },
            { "chroma", chroma }
        });

        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    // 37121, 37122 (Video stream control)
    /* productID 1 for JV200 and 2 otherwise */
    /* channel 0 for outside and 1 for inside */
    /* liveSwitch true for start a stream and false for stop it */
    public JimiInstructionResponse JimiLive(string deviceImei, int productId, int channel, bool liveSwitch)
    {
        // The protocol number is chosen only from liveSwitch; it is sent only on the productId 1
        // path, because the other path falls back to the default 128.
        var proNo = (liveSwitch) ? "37121" : "37122";

        if (productId == 1)
        {
            string cmdContent;
            // Stopping sends cmd 0 and no server address; starting adds the media host and its
            // port instead.
            if (!liveSwitch)
            {
                var args = new Dictionary<string, string>
                {
                    { "channel", channel.ToString() },
                    { "cmd", "0" },
                    { "dataType", "0" },
                    { "codeStreamType", "0" },
                };
                cmdContent = JsonConvert.SerializeObject(args);
            }
            else
            {
                var args = new Dictionary<string, string>
                {
                    { "channel", channel.ToString() },
                    { "dataType", "0" },
                    { "codeStreamType", "0" },
                    { "videoIP", iothubServerAddress },
                    { "videoTCPPort", "10002" },
                    { "videoUDPPort", "0" },
                };
                cmdContent = JsonConvert.SerializeObject(args);
            }

            return JimiGeneralCommand(deviceImei, cmdContent, proNo);
        }

        // Any channel other than 0 is treated as the inside camera.
        var chanStr = (channel == 0) ? "OUT" : "IN";

        // Example: channel 0 with liveSwitch true sends "RTMP,ON,OUT".
        var cmd = (liveSwitch) ? $"RTMP,ON,{chanStr}" : $"RTMP,OFF,{chanStr}";
        return JimiGeneralCommand(deviceImei, cmd);
    }

    // 37377 (Start historical playback)
    // resourceType 0: audio and video, 1: audio, 2: video
    // storageType 0: storage flag bit to main stream storage,
    //             1: sub bit sub storage storage, 3: main and sub storage to store all
    // playMethod 0: play by time, 1: play by file
    // codeType 0: bit stream, 1: variable
    // forwardRewind 0
    // instructionId unique identifier for this instruction. Duplicated values
    // serverAddress is the media server address
    public JimiInstructionResponse JimiStartHistoryPlayback(string deviceImei, int channel, DateTime beginTime,
        DateTime endTime, string resourceType = "0", string storageType = "0", string codeType = "0",
        string playMethod = "0", string forwardRewind = "0", string? instructionId = null)
    {
        var proNo = "37377";

        // The default id is the IMEI followed by the current millisecond, for example
        // "860000000000001" plus 42; calls in the same millisecond give the same id.
        instructionId ??= deviceImei + DateTime.Now.Millisecond.ToString();

        var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "channel", channel.ToString() },
            { "resourceType", resourceType },
            { "storageType", storageType },
            { "playMethod", playMethod },
            { "codeType", codeType },
            { "forwardRewind", forwardRewind },
            { "serverAddress", iothubServerAddress },
            { "tcpPort", "10003" },
            { "udpPort", "0" },
            { "instructionID", instructionId },
            { "beginTime", beginTime.ToString("yyMMddHHmmss") },
            { "endTime", endTime.ToString("yyMMddHHmmss") },
        });

        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    /* 37378 (Playback controls)
    playCtrl 0: start or resume, 1: pause, 2: seek based on the time or file name provided
    forwardRewind 0: forward, 1: back
    instructionId unique identifier for this instruction. Duplicated values */
    public JimiInstructionResponse JimiHistoryPlaybackControl(string deviceImei, int channel, DateTime beginTime,
        string playCtrl, string forwardRewind, string instructionId)
    {
        var proNo = "37378";

        // Keep instructionId equal to the one used to start the playback so the control applies to
        // that session.
        var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "channel", channel.ToString() },
            { "playCtrl", playCtrl },
            { "forwardRewind", forwardRewind },
            { "instructionID", instructionId },
            { "beginTime", beginTime.ToString("yyMMddHHmmss") }
        });

        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    /* 35718 (Start history video playback)
    Command to play historical audio or video and pass the video
    ID to be downloaded or to start playing. */
    // FileName is the name of the image
    public JimiInstructionResponse JimiStartHistoryPlaybackJC400(string deviceImei, string fileNames)
    {
        // fileNames is appended unchanged, so several files need to be joined in the separator the
        // device expects.
        var cmd = "REPLAYLIST," + fileNames;

        return  JimiGeneralCommand(deviceImei, cmd);
    }

    // 37381 (Retrieve video files)
    // returns data, data analysis is reported with channel information
    // according to the flag bit and
    public JimiInstructionResponse JimiQueryVideos(string deviceImei, int channel, DateTime start, DateTime end,
        int alarmFlag = 0, int resourceType = 0, int codeType = 0, int storageType = 0,
        string? instructionID = null)
    {
        var proNo = "37381";

        instructionID ??= deviceImei + DateTime.Now.Millisecond.ToString();

        var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "channel", channel.ToString() },
            { "beginTime", start.ToString("yyMMddHHmmss") },
            { "endTime", end.ToString("yyMMddHHmmss") },
            { "alarmFlag", alarmFlag.ToString() },
            { "resourceType", resourceType.ToString() },
            { "codeType", codeType.ToString() },
            { "storageType", storageType.ToString() },
            { "instructionID", instructionID },
        });

        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    // lists the video files stored on the device
    public JimiInstructionResponse JimiQueryVideosJC400(string deviceImei)
    {
        // The device's own IMEI is the command argument, for example "FILELIST,860000000000001".
        var cmd = "FILELIST," + deviceImei;

        return JimiGeneralCommand(deviceImei, cmd);
    }

    // 34818 (Retrieve video files)
    // eventCode only for mediaType = 2
    public JimiInstructionResponse JimiRetrieveMultimedia(string deviceImei, int channel, DateTime start, DateTime end,
        int eventCode, int mediaType)
    {
        // This sends protocol 34818 while the comment above speaks of video files; mediaType
        // decides the media kind.
        var proNo = "34818";

       var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            // 0: Picture | 1: Video | 2: Audio
            { "mediaType", mediaType.ToString() },
            { "channel", channel.ToString() },
            { "eventCode", eventCode.ToString() },
            { "beginTime", start.ToString("yyMMddHHmmss") },
            { "endTime", end.ToString("yyMMddHHmmss") },
        });

        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    // 23010 (Video link transfer FTP)
    public JimiInstructionResponse JimiUploadAlarmFiles(string deviceImei, string alarmLabel, string alarmType)
    {
        // cmdContent has some additional parameters that are not in the documentation I have
        var cmdContent =
            $"VIDEOUPLOAD,{uploadAddress},23010,{alarmLabel.Replace(",", "")},{alarmType},{deviceImei}";

        return JimiGeneralCommand(deviceImei, cmdContent);
    }

    /* 34819 (Media files upload command)
    mediaType 0: picture, 1: video, 2: audio
    channel 0 for out side and 1 for inside
    eventCode query only for "alarm name" of a media type 2 type
    delFlag 0: not delete, 1: delete */
    public JimiInstructionResponse JimiUploadMultimedia(string deviceImei, int channel, DateTime start, DateTime end,
        int eventCode, int mediaType, int delFlag)
    {
        var proNo = "34819";
        var cmdContent = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "mediaType", mediaType.ToString() },
            { "channel", channel.ToString() },
            { "eventCode", eventCode.ToString() },
            { "beginTime", start.ToString("yyMMddHHmmss") },
            { "endTime", end.ToString("yyMMddHHmmss") },
            { "delFlag", delFlag.ToString() },
        });

        return JimiGeneralCommand(deviceImei, cmdContent, proNo);
    }

    //
    // Historic queries
    //
    public List<JimiAlarm> JimiGetAlarm(string imei, DateTime utcStartTime, DateTime utcEndTime,
        int? alertType = default)
    {
        var alarms = new List<JimiAlarm>();

        var parameters = new Dictionary<string, string>
        {
            { "deviceImei", imei },
            { "startTime", utcStartTime.ToString("yyyy-MM-dd HH:mm:ss") },
            { "endTime", utcEndTime.ToString("yyyy-MM-dd HH:mm:ss") },
        };

        // alertType is sent only when given, so a null value asks for all alarm types.
        if (alertType.HasValue)
        {
            parameters.Add("alertType", alertType.ToString());
        }

        var result = Do(urlApi, Method.Get, "/api/v2/alarm/getAlarm", parameters);

        // Each item carries its alarm as a JSON string that is deserialized again below. A null
        // Data list, as on an error reply, throws here.
        var res = JsonConvert.DeserializeObject<JimiRootAlarm>(result.Content ?? string.Empty, jsonDecodeSettings);

        // deserialize json result
        foreach (var jsonObj in res.Data)
        {
            alarms.Add(JsonConvert.DeserializeObject<JimiAlarm>(jsonObj.AlarmMsg, jsonDecodeSettings));
        }

        return alarms;
    }

    /// <summary>
    /// Obtém o último sinal de vida de uma lista de IMEIs
    /// 
    /// Esta função chama a API /api/v2/device/deviceTrackerHB
    /// </summary>
    /// <returns>Dicionário mapeando IMEIs e seus respectivos heartbeats</returns>
    public Dictionary<string, DateTime> JimiGetLatestHeartBeat(List<string> deviceImeis)
    {
        var heartbeats = new Dictionary<string, DateTime>();

        // Example: ["A","B"] becomes "A,B". It is appended to the url without encoding.
        var deviceImeisCsv = string.Join(",", deviceImeis);

        var result = Do(urlApi, Method.Get, "/api/v2/device/deviceTrackerHB?deviceImeis=" + deviceImeisCsv, null);

        var res = JsonConvert.DeserializeObject<JimiRootHB>(result.Content ?? string.Empty, jsonDecodeSettings);

        // deserialize json result
        foreach (var jsonObj in res.Data)
        {
            // Dictionary.Add throws if the reply lists the same IMEI twice.
            heartbeats.Add(jsonObj.DeviceImei, jsonObj.GateTime);
        }

        return heartbeats;
    }

    public List<JimiTrack> JimiGetTrackByTime(string deviceImei, DateTime utcStartTime, DateTime utcEndTime)
    {
        var parameters = new Dictionary<string, string>
        {
            { "deviceImei", deviceImei },
            { "startTime", utcStartTime.ToString("yyyy-MM-dd HH:mm:ss") },
            { "endTime", utcEndTime.ToString("yyyy-MM-dd HH:mm:ss") },
        };

        var result = Do(urlApi, Method.Post, "/api/v2/tracker/trackByTime", parameters);

        var res = JsonConvert.DeserializeObject<JimiRootTrack>(result.Content ?? string.Empty, jsonDecodeSettings);
        // Track points come back as plain objects, unlike alarms, other positions and
        // temperatures, which arrive as JSON strings.
        return res.Data;
    }

    public List<JimiOtherTrack> JimiGetOtherPosByTime(string deviceImei, DateTime utcStartTime, DateTime utcEndTime)
    {
        var tracks = new List<JimiOtherTrack>();

        var parameters = new Dictionary<string, string>
        {
            { "deviceImei", deviceImei },
            { "startTime", utcStartTime.ToString("yyyy-MM-dd HH:mm:ss") },
            { "endTime", utcEndTime.ToString("yyyy-MM-dd HH:mm:ss") },
        };

        var result = Do(urlApi, Method.Post, "/api/v2/tracker/trackOtherPosByTime", parameters);

        var res = JsonConvert.DeserializeObject<JimiRootOtherTrack>(result.Content ?? string.Empty, jsonDecodeSettings);

        foreach (var jsonObj in res.Data)
        {
            // Each element is a JSON string that is parsed a second time into a track record.
            tracks.Add(JsonConvert.DeserializeObject<JimiOtherTrack>(jsonObj.OtherPosMsg, jsonDecodeSettings));
        }

        return tracks;
    }

    public List<JimiTemDetail> JimiGetTemDetail(string deviceImei, DateTime utcStartTime, DateTime utcEndTime)
    {
        var temDetails = new List<JimiTemDetail>();

        var parameters = new Dictionary<string, string>
        {
            { "deviceImei", deviceImei },
            { "startTime", utcStartTime.ToString("yyyy-MM-dd HH:mm:ss") },
            { "endTime", utcEndTime.ToString("yyyy-MM-dd HH:mm:ss") },
        };

        // This endpoint is under /api/tem, not the /api/v2 path the other queries use.
        var result = Do(urlApi, Method.Get, "/api/tem/getTemDetail", parameters);

        var res = JsonConvert.DeserializeObject<JimiRootTem>(result.Content ?? string.Empty, jsonDecodeSettings);
        foreach (var jsonObj in res.Data)
        {
            // Each reading is an embedded JSON string, so it is parsed a second time.
            temDetails.Add(JsonConvert.DeserializeObject<JimiTemDetail>(jsonObj.TemMsg, jsonDecodeSettings));
        }

        return temDetails;
    }
}
