using System.Text;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Driver;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Security;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using Newtonsoft.Json;
using Xunit;
using Text = _torveRen.Common.Text.Text;

namespace _torveRen.Tests;

/// <summary>
/// The model's own rules: secrets and codes, dates and holidays, geo maths, validators, text
/// helpers and the compressed JSON the cache stores.
/// </summary>
public class ModelTests
{
    [Fact]
    public void Passwords_round_trip_through_the_cipher_and_hashes_check_their_text()
    {
        var stored = Cryptography.Encrypt("s3nh@ Forte");

        Assert.NotEqual("s3nh@ Forte", stored);
        Assert.DoesNotContain('+', stored);
        Assert.Equal("s3nh@ Forte", Cryptography.Decrypt(stored));
        Assert.True(Cryptography.IsHashCorrect("abc", Cryptography.GetHash("abc")));
        Assert.False(Cryptography.IsHashCorrect("abd", Cryptography.GetHash("abc")));
    }

    [Fact]
    public void One_time_codes_are_six_digits_of_a_five_minute_window_that_a_verifier_accepts()
    {
        var code = Totp.Get("driver-secret");

        Assert.Matches("^[0-9]{6}$", code);
        Assert.True(new OtpNet.Totp(Encoding.ASCII.GetBytes("driver-secret"), 300).VerifyTotp(DateTimeUtil.UtcNow, code, out _));
        Assert.NotEqual(code, Totp.Get("other-secret"));

        // The driver's code: the id in base 36 (after 2048) and a checksum of name, enrolment and password.
        var driverCode = OtpGenerator.Generate(1, "Ana", "42", "1234");
        Assert.Equal("1KX", driverCode[..3]);
        Assert.Equal(driverCode, OtpGenerator.Generate(1, "Ana", "42", "1234"));
        Assert.NotEqual(driverCode, OtpGenerator.Generate(1, "Ana", "42", "1235"));
    }

    [Fact]
    public void Holidays_hold_the_fixed_and_the_movable_dates_and_local_time_is_Brasilia()
    {
        var movable = new FeriadosMoveis(2024);
        Assert.Equal(new DateTime(2024, 3, 31), movable.Pascoa.Date);
        Assert.Equal(new DateTime(2024, 2, 13), movable.TercaCarnaval.Date);
        Assert.Equal(new DateTime(2024, 3, 29), movable.SextaPaixao.Date);
        Assert.Equal(new DateTime(2024, 5, 30), movable.CorpusChristi.Date);
        Assert.Equal(new DateTime(2025, 4, 20), new FeriadosMoveis(2025).Pascoa.Date);

        var national = Holidays.GetAll(includeLondrina: false);
        var all = Holidays.GetAll();
        Assert.Equal(12, national.Count);
        Assert.Equal(15, all.Count);
        Assert.Contains(national, h => h.Name == "Páscoa" && h.Date.Date == new FeriadosMoveis(DateTimeUtil.Now.Year).Pascoa.Date);
        Assert.Equal(all.OrderBy(h => h.Date), all);

        var utc = new DateTime(2024, 1, 10, 15, 0, 0, DateTimeKind.Utc);
        Assert.Equal(new DateTime(2024, 1, 10, 12, 0, 0), utc.ToLocal());
        Assert.Equal(utc, utc.ToLocal().ToUtc());
    }

    [Fact]
    public void ToUtc_undoes_ToLocal_for_a_zone_in_summer_time()
    {
        var utc = new DateTime(2026, 6, 1, 15, 0, 0, DateTimeKind.Utc);

        Assert.Equal(new DateTime(2026, 6, 1, 17, 0, 0), utc.ToLocal(EnumTimeZone.Italy));
        Assert.Equal(utc, new DateTime(2026, 6, 1, 17, 0, 0).ToUtc(EnumTimeZone.Italy));
    }

    [Fact]
    public void Distances_between_two_cities_come_out_in_the_unit_asked_for()
    {
        var saoPaulo = new PointData { Latitude = -23.5505, Longitude = -46.6333 };
        var rio = new PointData { Latitude = -22.9068, Longitude = -43.1729 };

        var km = saoPaulo.GetDistance(rio);

        Assert.InRange(km, 355, 362);
        Assert.InRange(saoPaulo.GetDistance(rio, EnumDistanceType.MILES), km / 1.61, km / 1.60);
        Assert.InRange(saoPaulo.GetDistance(rio, EnumDistanceType.METERS), km * 1000 - 10, km * 1000 + 10);
        Assert.Equal(0, saoPaulo.GetDistance(saoPaulo));
    }

    [Fact]
    public void A_flex_vehicle_emits_the_flex_CO2_factor_over_its_kilometres_per_litre()
    {
        Assert.Equal(0.145, new CO2Emission { FuelType = EnumFuelType.FLEX, KilometersPerLiter = 10 }.ValuePerLiter, 6);
    }

    [Fact]
    public void A_stationary_message_is_an_idling_engine_with_ignition_on_and_off_without_it()
    {
        EnumPositionStatus? Status(bool? ignition) => new DeviceMessageNew { Flag = new DeviceMessageNew.FlagData { Ignition = ignition } }.Status;

        Assert.Equal((EnumPositionStatus.STOPPED, EnumPositionStatus.STOPPED_OFF, EnumPositionStatus.STOPPED_OFF), (Status(true), Status(false), Status(null)));
    }

    [Theory]
    [InlineData("11.222.333/0001-81", true)]
    [InlineData("11222333000182", false)]
    [InlineData("11111111111111", false)]
    public void A_company_document_is_valid_only_with_its_check_digits(string document, bool valid)
    {
        Assert.Equal(valid, Validate.IsCnpj(document));
    }

    [Fact]
    public void Plates_and_text_helpers_normalise_what_users_type()
    {
        Assert.True(Validate.IsMercosulPlate("abc-1d23"));
        Assert.True(Validate.IsMercosulPlate("ABC1234"));
        Assert.False(Validate.IsMercosulPlate("AB12345"));

        Assert.Equal("11.222.333/0001-81", Text.FormatDocument("11222333000181"));
        Assert.Equal("123.456.789-09", Text.FormatDocument("12345678909"));
        Assert.Equal("5543999", Text.OnlyNumbers("(55) 43-999"));
        Assert.Equal("ABC1D23", Text.OnlyNumbersAnLetters("ABC-1D23"));
        Assert.Equal("sao-joao-do-ivai", Text.GetTag("São João do Ivaí"));
        Assert.Matches(new System.Text.RegularExpressions.Regex(Text.MapCharsForRegex("joao (1)"), System.Text.RegularExpressions.RegexOptions.IgnoreCase), "João (1)");
        Assert.Equal("1.5 KB", Text.FormatBytes(1536));
    }

    [Fact]
    public void Cached_objects_round_trip_as_zstd_json_with_their_object_ids()
    {
        var holiday = new Holiday { ID = ObjectId.GenerateNewId(), Name = "Natal", Date = new DateTime(2024, 12, 25, 15, 0, 0, DateTimeKind.Utc) };

        var json = JsonConvert.SerializeObject(holiday);
        var back = JsonConvert.DeserializeObject<Holiday>(Encoding.UTF8.GetString(Utils.Decompress(Utils.Compress(Encoding.UTF8.GetBytes(json)))));

        Assert.Contains($"\"{holiday.ID}\"", json);
        Assert.Equal((holiday.ID, holiday.Name, holiday.Date), (back.ID, back.Name, back.Date));
        var status = JsonConvert.DeserializeObject<AreaStatusTypeInOut>("{\"StatusIdIn\":null,\"StatusIdOut\":\"\"}");
        Assert.Equal((null, null), (status.StatusIdIn, status.StatusIdOut));
    }
}
