using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Tracking.Command;
using _torveRen.Common.Tracking.Command.Protocols.Maxtrack;
using MongoDB.Bson;
using Xunit;

namespace _torveRen.Tests;

public class CommandProtocolTests
{
    private static Device MadeUpDevice(int manufacturer, int product, string serial) =>
        new() { ID = ObjectId.GenerateNewId(), Manufacturer = manufacturer, ID_Product = product, SerialNumber = serial };

    [Theory]
    [InlineData(5, 1, "907000001", "SuntechProtocol", @"^ST300CMD;907000001;02;Reboot$", @"^reboot_907000001_\d+$")]
    [InlineData(5, 84, "907000001", "Suntech4315Protocol", @"^CMD;907000001;03;03$", @"^03;03_907000001_\d+$")]
    [InlineData(9, 0, "1301234", "MaxpbProtocol", @"""serial"":""1301234"",""value"": 4}$", null)]
    [InlineData(4, 57, "1301234", "MaxpbProtocol", @"""serial"":""1301234"",""value"": 4}$", null)]
    [InlineData(4, 167, "1671234", "MaxtrackProtocol", @"<PROTOCOL>167</PROTOCOL>\s*<SERIAL>1671234</SERIAL>\s*<ID_COMMAND>RESET\d{8}</ID_COMMAND>\s*<TYPE>53</TYPE>", @"^RESET\d{8}$")]
    [InlineData(3, 920, "356307042441013", "TeltonikaProtocol", @"^cpureset$", @"^cpureset_356307042441013_\d+$")]
    [InlineData(12, 0x68, "4001", "XirgoProtocol", @"^1B00$", null)]
    [InlineData(15, 1, "868120000000001", "JimiProtocol", @"^REBOOT$", null)]
    [InlineData(17, 2, "862000000000001", "x3Protocol", @"^RESET#$", @"^[0-9A-F]{8}$")]
    public void Each_protocol_builds_a_reboot_packet_for_its_device(int manufacturer, int product, string serial, string protocol, string content, string? ticket)
    {
        var device = MadeUpDevice(manufacturer, product, serial);

        var builder = new CommandProtocolFactory(device).GetProtocol();
        var packet = builder.Reboot();

        Assert.Equal(protocol, builder.GetType().Name);
        Assert.Equal(CommandType.REBOOT, packet.Type);
        Assert.Matches(content, Encoding.UTF8.GetString(packet.Content));
        if (ticket != null) Assert.Matches(ticket, packet.Ticket);
        Assert.Equal(serial, packet.SerialNumber);
        Assert.Equal(device.ID.ToString(), packet.DeviceId);
        Assert.True(packet.Tag > 0);
    }

    [Fact]
    public void Unknown_or_unsupported_makers_get_no_protocol_and_older_suntech_headers_no_reboot()
    {
        Assert.Null(new CommandProtocolFactory(null).GetProtocol());
        Assert.Null(new CommandProtocolFactory(MadeUpDevice(13, 1, "1")).GetProtocol());
        Assert.Null(new CommandProtocolFactory(MadeUpDevice(99, 1, "1")).GetProtocol());

        // ST419 (product 41) has its own header, and only ST300 frames carry a reboot.
        var packet = new CommandProtocolFactory(MadeUpDevice(5, (int)EnumProductIdSuntech.ST419, "907000001")).GetProtocol().Reboot();
        Assert.Null(packet.Content);
    }

    [Fact]
    public void Suntech_ignition_on_interval_resends_the_stored_ignition_off_interval()
    {
        var device = MadeUpDevice(5, 1, "907000001");
        device.DeviceConfig = new DeviceConfig { IgOnReportInterval = 60, IgOffReportInterval = 1800 };

        var packet = new CommandProtocolFactory(device).GetProtocol().SetIgnitionOnReportInterval(90);

        Assert.Equal("ST300RPT;907000001;02;1800;90;90;3;0;0;0;0;0", Encoding.UTF8.GetString(packet.Content));
    }

    [Fact]
    public void Suntech4315_hourmeter_frame_carries_the_minutes()
    {
        var packet = new CommandProtocolFactory(MadeUpDevice(5, 84, "907000001")).GetProtocol().SetHourmeter(1500);

        Assert.Equal("CMD;907000001;05;05;1500", Encoding.UTF8.GetString(packet.Content));
    }

    [Fact]
    public void Maxtrack_sends_rs232_text_inside_its_cdata_with_its_accents()
    {
        var packet = new CommandProtocolFactory(MadeUpDevice(4, 167, "1671234")).GetProtocol().SendDataToRs232("Olá <1>");

        Assert.Contains("<![CDATA[Olá <1>]]>", Encoding.UTF8.GetString(packet.Content));
    }

    [Fact]
    public void Xirgo_sends_plain_rs232_text_hex_encoded_and_hex_data_as_given()
    {
        var xirgo = new CommandProtocolFactory(MadeUpDevice(12, 0x68, "4001")).GetProtocol();

        Assert.Equal("154F6C61", Encoding.UTF8.GetString(xirgo.SendDataToRs232("Ola").Content));
        Assert.Equal("150A1B", Encoding.UTF8.GetString(xirgo.SendDataToRs232("0A1B", isHexadecimal: true).Content));
    }

    [Fact]
    public void Device_parameters_keep_their_format_whatever_the_culture_or_missing_value()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        var teltonika = new CommandProtocolFactory(MadeUpDevice(3, 920, "356307042441013")).GetProtocol().SetAccelerometerFactor(EnumSensibility.HIGH, EnumFleetType.LIGHT);
        CultureInfo.CurrentCulture = culture;
        var xirgo = new CommandProtocolFactory(MadeUpDevice(12, 0x68, "4001")).GetProtocol().SetFleetPolicyCan(1500, 5, 10, 10, 20, 3, 4, null);

        Assert.StartsWith("setparam 11000:1;11004:1.7;11005:2.2;11006:2.5;", Encoding.UTF8.GetString(teltonika.Content));
        Assert.Equal("110F050A0A14030400", Encoding.UTF8.GetString(xirgo.Content));
    }

    [Theory]
    [InlineData(true, true, 2, 1)]
    [InlineData(true, false, 1, 2)]
    [InlineData(false, true, 5, 1)]
    public void Maxpb_block_and_unblock_drive_output_1_by_the_blocker_kind(bool notProgressive, bool electronic, int blockState, int unblockState)
    {
        var device = MadeUpDevice(9, 0, "1601234");
        device.BlockerNotProgressive = notProgressive;
        device.IsElectronicBlocker = electronic;

        var block = new MaxpbProtocol(device).Block();
        var unblock = new MaxpbProtocol(device).Unblock();

        Assert.Equal(("cmd/max_pb/set_output", blockState, CommandType.BLOCK), (Encoding.UTF8.GetString(block.Header), (int)block.Value, block.Type));
        Assert.Contains($"\"index\":1,\"isAccessory\":false,\"serial\":\"1601234\",\"timerOff\":0,\"timerOn\":0,\"value\":{blockState}}}", Encoding.UTF8.GetString(block.Content));
        Assert.Equal((unblockState, CommandType.UNBLOCK), ((int)unblock.Value, unblock.Type));
    }
}
