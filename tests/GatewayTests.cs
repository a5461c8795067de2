using System.Net;
using System.Text;
using _torveRen.Common.Configuration;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Gateway;
using _torveRen.Common.Maps;
using _torveRen.Common.Tracking.Command;
using _torveRen.Common.Utilities;
using _torveRen.Data.Proxies.Device;
using Amazon;
using Amazon.SecretsManager;
using Amazon.SecretsManager.Model;
using Google.Apis.Calendar.v3.Data;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Device = _torveRen.Common.Domain.Device;
using MetosClient = _torveRen.Common.Gateway.Metos.MetosClient;

namespace _torveRen.Tests;

/// <summary>
/// The gateways as the code calls them, against the outside-web stand-in of stubs/ (reached through the
/// test host's HTTPS_PROXY). What a partner holds is stored first with its seed API, and what the code sent is
/// read back from it. Its state outlives a run and is shared, so each run uses its own ids and plates.
/// </summary>
public class GatewayTests
{
    private static readonly int Run = Random.Shared.Next(100_000, 999_999);
    private static readonly HttpClient Web = new(); // through the stand-in, as the code's own clients go

    private static string Plate(char kind) => $"T{kind}{(char)('A' + Run % 26)}{Run % 10}{(char)('A' + Run / 26 % 26)}{Run / 10 % 100:00}";

    /// <summary>The stand-in's seed API: POST stores records of a service, GET returns them.</summary>
    internal static class OutsideWeb
    {
        private static readonly HttpClient local = new(new HttpClientHandler { UseProxy = false }) { BaseAddress = new("http://127.0.0.1:3128/__seed/") };

        public static void Seed(string service, params object[] records) =>
            local.PostAsync(service, new StringContent(JsonConvert.SerializeObject(records), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

        public static List<JToken> Sent(string service) =>
            JsonConvert.DeserializeObject<JArray>(local.GetStringAsync(service).Result, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })!.ToList();
    }

    // ---- fuel and expense cards ----

    [Fact]
    public void TicketLog_pulls_the_transactions_of_its_client_within_the_interval()
    {
        var client = "TL" + Run;
        OutsideWeb.Seed("ticketlog",
            new { codigoCliente = client, Transacao = 1, DataTransacao = "2024-03-10 08:15:00", Valor = 350.5, Litragem = 60.2, Placa = Plate('T') },
            new { codigoCliente = client, Transacao = 2, DataTransacao = "2024-04-02 10:00:00", Valor = 90.0 });

        var gateway = new TicketLog(client, "user", "secret");
        var data = gateway.GetTransactions(new Interval(new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc), new DateTime(2024, 3, 31, 23, 59, 59, DateTimeKind.Utc)));

        Assert.Null(gateway.ExceptionResponse);
        Assert.Equal((1, 1, new DateTime(2024, 3, 10, 8, 15, 0), 60.2), (data.Header.QtdeRegistros, data.Transactions.Single().Transacao, data.Transactions[0].DataTransacao, data.Transactions[0].Litragem));
    }

    [Fact]
    public void Transvale_finds_the_truck_set_of_a_plate_and_pulls_the_expenses_of_the_period()
    {
        var plate = Plate('V');
        OutsideWeb.Seed("transvale-devices", new { idConjunto = Run, cavalo = plate, nomeMotorista = "Motorista " + Run });
        OutsideWeb.Seed("transvale-expenses",
            new { recid = "TV" + Run, co_placa = plate, co_data_emissao = "12/03/2024 09:30:00", co_valor_doc = "120,50" },
            new { recid = "TV" + Run + "-late", co_placa = plate, co_data_emissao = "02/05/2024 09:30:00" });

        var gateway = new Transvale("user", "secret");
        gateway.Authenticate();

        var truckSet = gateway.GetDevice(plate);
        Assert.Equal((Run, "Motorista " + Run), (truckSet.Id, truckSet.DriverName));
        Assert.Null(gateway.GetDevice("ZZZ0Z00"));
        var expenses = gateway.GetExpenses(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)).Records.Where(r => r.Plate == plate).ToList();
        Assert.Equal([("TV" + Run, new DateTime(2024, 3, 12, 12, 30, 0))], expenses.Select(r => (r.RecordId, r.ExpenseDateUTC)));
    }

    [Fact]
    public void TruckPag_pulls_the_transactions_since_a_day()
    {
        OutsideWeb.Seed("truckpag",
            new { Transacao = Run, DataTransacao = "2024-03-10 08:00:00", Valor = 200.0, Placa = Plate('K') },
            new { Transacao = Run + 1, DataTransacao = "2024-02-28 08:00:00", Valor = 10.0 });

        var gateway = new TruckPag("user", "secret");
        gateway.Authenticate();
        var transactions = gateway.GetTransactions(new DateTime(2024, 3, 1)).Transactions;

        Assert.Equal(200.0, transactions.Single(t => t.Transacao == Run).Valor);
        Assert.DoesNotContain(transactions, t => t.Transacao == Run + 1);
    }

    [Fact]
    public async Task TruckPagBank_pulls_the_statement_of_an_account_for_the_period()
    {
        var account = "CT" + Run;
        OutsideWeb.Seed("truckpagbank-transactions",
            new { conta = account, ordem = 1, data = "2024-03-10 00:00:00", data_completa = "2024-03-10 14:20:00", transacao_valor = -150.75, descricao_abreviada = "Abastecimento" },
            new { conta = account, ordem = 2, data = "2024-04-10 00:00:00", data_completa = "2024-04-10 09:00:00", transacao_valor = 500 });

        var gateway = new TruckPagBank("user", "secret");
        await gateway.AuthenticateAsync();
        var statement = await gateway.GetTransactionsAsync(account, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

        Assert.Null(gateway.Exception);
        Assert.Equal([(1, -150.75m, new DateTime(2024, 3, 10, 14, 20, 0))], statement.Data.Select(t => (t.ordem, t.transacao_valor, t.data_completa)));
    }

    [Fact]
    public void ValeCard_pulls_the_transactions_of_its_contract_from_the_last_month()
    {
        var contract = "VC" + Run;
        OutsideWeb.Seed("valecard",
            new { contratoCliente = contract, id = Run, data = DateTimeUtil.Now.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss"), placa = Plate('C'), valorTotal = 300.0 },
            new { contratoCliente = contract, id = Run + 1, data = DateTimeUtil.Now.AddMonths(-2).ToString("yyyy-MM-dd HH:mm:ss"), valorTotal = 10.0 });

        var transactions = new ValeCard(contract, System.Convert.ToBase64String(Encoding.ASCII.GetBytes("user:secret"))).GetTransactions();

        Assert.Equal([(Run, Plate('C'))], transactions.Select(t => (t.ValeCardID, t.Placa)));
    }

    [Fact]
    public void Ctf_pulls_the_fuelings_after_the_pointer_with_the_last_pointer()
    {
        var pointer = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1_000_000_000) * 2;
        OutsideWeb.Seed("ctf",
            new { INDICE = pointer, NUMABAST = 1, PLACA = Plate('F'), QTD = 10.0, DATA_ABASTECIMENTO = "2024-03-09 07:00:00", C = "A" },
            new { INDICE = pointer + 1, NUMABAST = 2, PLACA = Plate('F'), KM = 120345, QTD = 52.5, PU = 5.99, TOTAL = 314.48, DATA_ABASTECIMENTO = "2024-03-10 08:00:00", POSTO_FANTASIA = "Posto Exemplo", C = "S " });

        var gateway = new Ctf("user", "secret");
        var data = gateway.GetTransactions(pointer, 1);

        Assert.Null(gateway.ExceptionResponse);
        var fueling = data.Abastecimentos.Single(a => a.Indice == pointer + 1);
        Assert.Equal((52.5f, new DateTime(2024, 3, 10, 8, 0, 0), "DIESEL S10"), (fueling.Quantidade, fueling.DataAbastecimento, fueling.NomeCombustivel));
        Assert.DoesNotContain(data.Abastecimentos, a => a.Indice == pointer);
        Assert.True(data.UltimoIndice >= pointer + 1);
    }

    [Fact]
    public void Gasola_pulls_the_supplies_of_the_thirty_days_from_a_day()
    {
        OutsideWeb.Seed("gasola",
            new { id = "GS" + Run, placa = Plate('G'), dataConclusao = "10/03/2024 08:30", totalLitros = 45.5, valorPago = 280.0 },
            new { id = "GS" + Run + "-late", placa = Plate('G'), dataConclusao = "20/04/2024 08:30", totalLitros = 1.0 });

        var supplies = new Gasola("token").GetTransactions(new DateTime(2024, 3, 1));

        Assert.Equal((45.5, new DateTime(2024, 3, 10, 8, 30, 0)), supplies.Where(s => s.Id == "GS" + Run).Select(s => (s.TotalLitros, s.DataConclusao)).Single());
        Assert.DoesNotContain(supplies, s => s.Id == "GS" + Run + "-late");
    }

    [Fact]
    public void RedeFrota_pulls_the_transactions_of_its_carrier_for_the_period()
    {
        OutsideWeb.Seed("redefrota",
            new { codTransportadora = Run, codigoTransacao = Run * 10L, dataTransacao = "2024-03-10T08:00:00", placa = Plate('R'), litros = 100.0, valorTransacao = 550.0 },
            new { codTransportadora = Run, codigoTransacao = Run * 10L + 1, dataTransacao = "2024-04-10T08:00:00", litros = 1.0 });

        var gateway = new RedeFrota(Run.ToString());
        var expenses = gateway.GetAll(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31, 23, 59, 59));

        Assert.Null(gateway.ExceptionResponse);
        Assert.Equal([(Run * 10L, 100.0)], expenses.Select(e => (e.CodigoTransacao, e.Litros ?? 0)));
    }

    [Fact]
    public async Task SemParar_signs_in_when_its_token_is_refused_and_pulls_the_approved_fuelings_of_its_client()
    {
        var client = "SP" + Run;
        OutsideWeb.Seed("semparar",
            new { IdCliente = client, IdOperacao = "OP" + Run, TipoUtilizacao = "ABT", TipoTransacao = "APR", ValorOperacao = "312.404", DataOperacao = "2024-03-10T08:00:00", QtdeLitros = "52.3", PlacaVeiculo = Plate('S') },
            new { IdCliente = client, IdOperacao = "OP" + Run + "-late", TipoUtilizacao = "ABT", TipoTransacao = "APR", ValorOperacao = "1", DataOperacao = "2024-04-10T08:00:00" },
            new { IdCliente = client, IdOperacao = "OP" + Run + "-cancelled", TipoUtilizacao = "ABT", TipoTransacao = "CAN", ValorOperacao = "1", DataOperacao = "2024-03-11T08:00:00" });

        var gateway = new SemParar("user", "secret", client);
        var usage = await gateway.GetFleetUsageAsync(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

        Assert.Null(gateway.ExceptionResponse);
        Assert.Equal([("OP" + Run, 312.40m, 52.3m, Plate('S'))], usage.Select(u => (u.Id, u.Value, u.Quantity, u.Plate)));
    }

    [Fact]
    public void OnFly_signs_in_and_pulls_every_page_of_the_expenses_of_the_period()
    {
        OutsideWeb.Seed("onfly-expenses",
            new { id = Run, description = "Pedágio " + Run, date = "2024-03-10", amount = 1250 },
            new { id = Run + 1, description = "Hotel " + Run, date = "2024-04-10", amount = 30000 });

        var expenses = (List<OnFlyDtoData>)new OnFly("client", "secret").GetAll(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

        Assert.Equal(1250, expenses.Single(e => e.Id == Run).Amount);
        Assert.DoesNotContain(expenses, e => e.Id == Run + 1);
    }

    // ---- partner telematics ----

    [Fact]
    public void Sascar_pulls_the_new_positions_of_its_user_and_the_history_of_a_vehicle()
    {
        var plate = Plate('A');
        OutsideWeb.Seed("sascar-positions",
            new { idVeiculo = Run, placa = plate, dataPosicao = "2024-03-10T08:00:00", dataPacote = "2024-03-10T08:00:05", latitude = -23.56, longitude = -46.65, velocidade = 62, cidade = "São Paulo" },
            new { idVeiculo = Run, placa = plate, dataPosicao = "2024-03-12T08:00:00", dataPacote = "2024-03-12T08:00:05", latitude = -22.9, longitude = -43.1, velocidade = 0, cidade = "Rio de Janeiro" });
        var gateway = new Sascar("user" + Run, "secret");

        var history = gateway.GetPositionHistory(new Interval(new DateTime(2024, 3, 10, 0, 0, 0, DateTimeKind.Utc), new DateTime(2024, 3, 11, 0, 0, 0, DateTimeKind.Utc)), Run.ToString());
        Assert.Equal([("São Paulo", -23.56, new DateTime(2024, 3, 10, 11, 0, 0))], history.Select(p => (p.City, p.Latitude, p.GateTimeUTC)));

        Assert.Equal(2, gateway.GetPositions().Count(p => p.Plate == plate));
        Assert.DoesNotContain(gateway.GetPositions(), p => p.Plate == plate); // a packet is handed once
    }

    [Fact]
    public void ScalarZF_pulls_every_page_of_the_alarms_of_its_assets_and_the_sensor_history()
    {
        var asset = "asset-" + Run;
        OutsideWeb.Seed("zf-alarms",
            new { assetId = asset, alarmType = "harshBraking", alarmText = "Frenagem brusca", createdOn = "2024-03-10T08:00:00Z", position = new { latitude = -23.5, longitude = -46.6, validity = true } },
            new { assetId = asset, alarmType = "speeding", alarmText = "Excesso", createdOn = "2024-03-01T08:00:00Z" });
        OutsideWeb.Seed("zf-sensors", new { assetId = "04f6b3a7-804f-4893-a8d1-a2d918c080b5", sensorId = "position", unitId = "unit-" + Run, registeredOn = "2024-03-10T08:00:00Z", sensorValue = new { latitude = -23.5, longitude = -46.6 } });
        var gateway = new ScalarZF("client", "secret", "alarm-token", "sensor-token");

        var alarms = gateway.GetAlarms(new DateTime(2024, 3, 5), [asset]).SelectMany(p => p.Items).ToList();
        Assert.Equal([("Frenagem brusca", -23.5)], alarms.Select(a => (a.AlarmText, a.Position.Latitude)));

        var sensors = gateway.GetSensorsByTime(new DateTime(2024, 3, 10), new DateTime(2024, 3, 11)).SelectMany(p => p.Items);
        Assert.Equal(-46.6, (double)sensors.Single(s => s.UnitId == "unit-" + Run).SensorValue.longitude);
    }

    [Fact]
    public void JimiApi_pulls_the_track_of_a_device_and_sends_it_an_instruction()
    {
        var imei = "8680" + Run + "00000";
        OutsideWeb.Seed("jimi-tracks",
            new { deviceImei = imei, lat = -23.56, lng = -46.65, gpsTime = "2024-03-10 08:00:00", gateTime = "2024-03-10 08:00:02", gpsSpeed = 40.5 },
            new { deviceImei = imei, lat = -22.9, lng = -43.1, gpsTime = "2024-03-11 08:00:00", gateTime = "2024-03-11 08:00:02", gpsSpeed = 0 });
        var jimi = new JimiApi();

        var track = jimi.JimiGetTrackByTime(imei, new DateTime(2024, 3, 10), new DateTime(2024, 3, 10, 23, 59, 59));
        Assert.Equal([(-23.56, -46.65, new DateTime(2024, 3, 10, 8, 0, 0), 40.5)], track.Select(t => (t.Lat, t.Lng, t.GpsTime, t.GpsSpeed)));

        var reply = jimi.JimiGeneralCommand(imei, "RELAY,1#", serverFlagId: 7);
        Assert.Equal((0, imei, "7"), (reply.Code, reply.Data.Imei, reply.Data.ServerFlagId));
        Assert.Contains(OutsideWeb.Sent("jimi-instructions"), s => (string)s["deviceImei"] == imei && (string)s["cmdContent"] == "RELAY,1#" && (string)s["proNo"] == "128");
    }

    [Fact]
    public void CCOVMais_marks_the_positions_taken_during_a_monitored_trip_of_the_plate()
    {
        var plate = Plate('M');
        var now = DateTimeUtil.UtcNow;
        OutsideWeb.Seed("ccovmais", new { Plate = plate + " / CARRETA", SMNumber = "SM" + Run, StatusDescription = "Em viagem", DateTravelStart = now.AddHours(-6).ToString("yyyy-MM-dd HH:mm:ss"), DateTravelEndedOrCanceled = (string)null, DriverName = "Motorista", OriginCustomer = "Cliente A", DestinationCustomer = "Cliente B" });
        var device = new Device { ID = ObjectId.GenerateNewId(), Plate = plate };
        var positions = new List<DeviceGpsData>
        {
            new() { ID_Device = device.ID_String, CreationTime = now.AddHours(-2) },
            new() { ID_Device = device.ID_String, CreationTime = now.AddHours(-8) },
        };

        new CCOVMais().ProcessPositions(ref positions, [device]);

        Assert.Equal([null, "SM" + Run], positions.Select(p => p.QuanetoMonitoring?.SMNumber));
        Assert.Equal("Cliente A -> Cliente B (Motorista)", positions[1].QuanetoMonitoring.DescriptionFormatted);
    }

    [Fact]
    public void Simpliroute_sends_positions_and_lists_the_vehicles()
    {
        var vehicle = "SR" + Run;
        var gateway = new Simpliroute("token", "api-key");

        Assert.True(gateway.SendPositions([new() { VehicleId = vehicle, Latitude = -23.56, Longitude = -46.65, Timestamp = "2024-03-10 11:00:00Z", ProviderName = "torveRen" }]));
        Assert.True(gateway.SendPosition(vehicle, -23.57, -46.66, new DateTime(2024, 3, 10, 8, 5, 0), "torveRen"));
        Assert.Equal([(-23.56, "2024-03-10 11:00:00Z"), (-23.57, "2024-03-10 11:05:00Z")],
            OutsideWeb.Sent("simpliroute-positions").Where(p => (string)p["vehicleId"] == vehicle).Select(p => ((double)p["latitude"], (string)p["timestamp"])));

        OutsideWeb.Seed("simpliroute-vehicles", new { id = vehicle, name = "Caminhão " + Run });
        Assert.Equal("Caminhão " + Run, gateway.GetVehicles().Single(v => v.Id == vehicle).Name);
    }

    [Fact]
    public void Nstech_signs_in_again_when_its_token_is_refused_and_sends_the_positions()
    {
        var plate = Plate('N');
        var positions = new List<DeviceMessageNew>
        {
            new()
            {
                PositionDateTime = new DateTime(2024, 3, 10, 11, 0, 0, DateTimeKind.Utc), Flag = new() { Ignition = true },
                Telemetry = new() { Latitude = -23.56, Longitude = -46.65, Speed = 61.7, Odometer = 120345.6 },
            },
        };

        new Nstech("client", "secret", "expired-token").SendPositions(positions, plate);

        var sent = OutsideWeb.Sent("nstech-positions").Single(p => (string)p["device_id"] == plate);
        Assert.Equal(("2024-03-10T11:00:00Z", -23.56, "On", 61, 120345), ((string)sent["date"], (double)sent["latitude"], (string)sent["ignition"], (int)sent["speed"], (int)sent["odometer"]));
    }

    [Fact]
    public void Brobot_pulls_the_recent_fines_and_registers_lists_and_removes_a_vehicle()
    {
        var plate = Plate('B');
        OutsideWeb.Seed("brobot-fines",
            new { id = Run, plate, ait = "AIT" + Run, value_cents = 13016, updated_at = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") },
            new { id = Run + 1, plate, ait = "AIT" + Run + "-old", value_cents = 100, updated_at = DateTime.UtcNow.AddDays(-30).ToString("yyyy-MM-ddTHH:mm:ssZ") });
        var brobot = new Brobot("token");

        var fines = brobot.GetAll().Data;
        Assert.Equal(13016, fines.Single(f => f.Id == Run).ValueCents);
        Assert.DoesNotContain(fines, f => f.Id == Run + 1);

        Assert.True(brobot.CreateVehicle(plate, "01234567890", "11222333000181", "9BWAB45U0KT" + Run, "7107", "SP"));
        Assert.False(brobot.CreateVehicle(plate, "01234567890", "11222333000181", "9BWAB45U0KT" + Run, "7107", "SP"));
        var vehicle = brobot.GetVehicles(1, 1000).Data.Single(v => v.Plate == plate);
        Assert.True(brobot.DeleteVehicle(vehicle.Id.ToString()));
        Assert.DoesNotContain(brobot.GetVehicles(1, 1000).Data, v => v.Plate == plate);
    }

    [Fact]
    public async Task Metos_lists_the_stations_of_the_account()
    {
        OutsideWeb.Seed("metos-stations", new { name = new { original = "ST" + Run, custom = "Estação " + Run }, position = new { geo = new { coordinates = new[] { -51.1, -23.3 } }, altitude = 560 } });

        var station = (await new MetosClient().GetAll()).Single(s => s.Name.Original == "ST" + Run);

        Assert.Equal(("Estação " + Run, -23.3f), (station.Name.Custom, station.Position.Geo.Coordinates[1]));
    }

    // ---- look-ups (stubs/outside-web/data) ----

    [Fact]
    public void Serpro_looks_up_a_company_and_a_person_and_finds_no_unknown_one()
    {
        var company = Serpro.GetCnpjInfo("user", "11.222.333/0001-81");
        Assert.Equal(("TRANSPORTES EXEMPLO LTDA", 500000L), (company.NomeEmpresarial, company.CapitalSocial));
        Assert.Null(Serpro.GetCnpjInfo("user", "00.000.000/0001-91"));

        var person = Serpro.GetCpfInfo("user", "123.456.789-09");
        Assert.Equal(("JOAO DA SILVA EXEMPLO", new DateTime(1980, 3, 15)), (person.Nome, person.Nascimento));
        Assert.Null(Serpro.GetCpfInfo("user", "111.111.111-11"));
    }

    [Fact]
    public void FipeApi_looks_up_a_plate_and_reports_an_unknown_one_as_not_found()
    {
        var car = FipeApi.Get("BRA-2E19");
        Assert.Equal((HttpStatusCode.OK, "9BWAB45U0KT000019", "PRATA", EnumFuelType.FLEX), (car.StatusCode, car.Chassi, car.Cor, car.FuelType));

        var unknown = FipeApi.Get("ZZZ9Z99");
        Assert.Equal((HttpStatusCode.NotFound, "Placa nao encontrada", null), (unknown.StatusCode, unknown.Message, unknown.Chassi));
    }

    [Fact]
    public void DebitoDireto_signs_in_and_looks_up_a_vehicle_and_its_debits_and_finds_no_unknown_plate()
    {
        var api = new DebitoDireto();

        var truck = api.GetVehicleData("RIO3F45").Data;
        Assert.Equal(("9BM958074LB000045", 2020), (truck.Chassis, truck.ModelYear));
        Assert.Equal([("IPVA-2024-BRA2E19", 182350), ("MULTA-7455-BRA2E19", 13016)], api.GetVehicleDebits("BRA2E19").Debits.Select(d => (d.Identifier, d.Total ?? 0)));
        var restrictions = api.GetVehicleDebits("RIO3F45").Restrictions;
        Assert.Equal((true, "RESTRICAO JUDICIAL RENAJUD"), (restrictions.RenajudRestrictionIndicator, restrictions.Occurrence));

        Assert.Null(api.GetVehicleData("ZZZ9Z99").Data);
        Assert.NotNull(api.Exception);
    }

    [Fact]
    public async Task Correios_looks_up_a_postcode_and_finds_no_unknown_one()
    {
        var address = await Correios.GetAddress("01310-200");
        Assert.Equal(("Avenida Paulista", "Bela Vista", "São Paulo", "SP"), (address.Street, address.County, address.City, address.State));
        Assert.Null(await Correios.GetAddress("99999-999"));
    }

    [Fact]
    public void Ploomes_pulls_the_contacts_updated_since_a_day_and_none_from_a_later_one()
    {
        OutsideWeb.Seed("ploomes-contacts", new { Id = Run, Name = "Cliente " + Run, StreetAddress = "Rua Um, 10", LastUpdateDate = "2024-03-10T08:00:00", Latitude = -25.43, Longitude = -49.27 });
        var ploomes = new Ploomes("user-key");

        Assert.Equal("Cliente " + Run, ploomes.GetAll(new DateTime(2024, 3, 1)).Single(c => c.Id == Run).Name);
        Assert.DoesNotContain(ploomes.GetAll(new DateTime(2024, 3, 11)), c => c.Id == Run);
    }

    [Fact]
    public async Task IntegradaWs_signs_in_and_pulls_the_harvests_and_the_perimeter_of_one()
    {
        var harvest = "S" + Run;
        OutsideWeb.Seed("integrada-safra", new { codigo = "C" + Run, safra = harvest });
        OutsideWeb.Seed("integrada-perimetro_imovel",
            new { safra = harvest, codigoProdutor = 7, matriculaImovel = Run, codigoLote = "L1", ordemPonto = 1, latitude = -23.30, longitude = -51.10 },
            new { safra = harvest, codigoProdutor = 7, matriculaImovel = Run, codigoLote = "L1", ordemPonto = 2, latitude = -23.31, longitude = -51.10 });
        var ws = new IntegradaWs();

        await ws.Login();
        await ws.BuscarSafras();
        Assert.Contains(ws.Safras, s => s.Safra == harvest && s.Codigo == "C" + Run);

        await ws.BuscarPerimetros(harvest);
        Assert.Equal([(1, -23.30), (2, -23.31)], ws.Perimetros.Select(p => (p.OrdemPonto, p.Latitude)));
        await ws.BuscarPerimetros("unknown" + Run);
        Assert.Empty(ws.Perimetros);
    }

    // ---- payments and documents ----

    [Fact]
    public void Cielo_refuses_a_payment_nobody_set_up_and_reports_it_on_a_query_and_a_cancellation()
    {
        var order = "P" + Run;
        var payment = new Cielo("JOAO EXEMPLO", "4111111111111111", $"{DateTime.UtcNow.Year + 2}12", "123", order, 15000, EnumCurrency.BRL,
            DateTime.Now, "Mensalidade", EnumPaymentFlag.VISA, EnumPaymentProductType.CASH, 1);
        payment.Send();
        Assert.Equal((EnumCieloStatus.NOT_AUTHORIZED, "Transacao nao autorizada"), (payment.Status, payment.Message));

        var query = new Cielo(order);
        query.Send();
        Assert.Equal((payment.TID, EnumCieloStatus.NOT_AUTHORIZED), (query.TID, query.Status));

        var cancel = new Cielo(payment.TID, 15000);
        cancel.Send();
        Assert.Equal((EnumCieloResult.STATUS_NOT_ALLOWED_TO_CANCEL, EnumCieloStatus.ERROR), (cancel.Result, cancel.Status));
    }

    [Fact]
    public async Task D4Sign_uploads_a_document_adds_a_signer_sends_it_and_reads_it_back()
    {
        var d4sign = new D4Sign();
        var content = Encoding.ASCII.GetBytes($"%PDF-1.4 contrato {Run}");

        var upload = d4sign.Upload($"contrato-{Run}.pdf", content, "application/pdf");
        var info = d4sign.Info(upload.DocumentId);
        Assert.Equal(($"contrato-{Run}.pdf", content.Length, D4SignDocumentStatus.AGUARDANDO_SIGNATÁRIOS), (info.Name, info.Size, info.Status));

        Assert.Equal("signer@example.com", d4sign.AddSigners(upload.DocumentId, [new() { Email = "signer@example.com", Act = 1 }]).Single().Email);
        Assert.NotNull(d4sign.Send(upload.DocumentId).Message);
        Assert.Equal(D4SignDocumentStatus.AGUARDANDO_ASSINATURAS, d4sign.Info(upload.DocumentId).Status);

        Assert.Equal(content, await Web.GetByteArrayAsync(d4sign.Download(upload.DocumentId).Url));
        Assert.Null(d4sign.Info(Guid.NewGuid().ToString()));
    }

    [Fact]
    public void Frota162_reads_back_the_Kobana_accounts_stored_for_it()
    {
        OutsideWeb.Seed("kobana", new { id = Run, agency_number = "1234", account_number = "5678" + Run, account_digit = "9" });
        OutsideWeb.Seed("fabrika162-clients", new { token = "token" + Run, secretKey = "secret" });

        var account = new Frota162("token" + Run, "secret").GetAll().Single(a => a.Id == Run);

        Assert.Equal(("1234", "5678" + Run, "9"), (account.AgencyNumber, account.AccountNumber, account.AccountDigit));
        Assert.Equal("5678" + Run, new Kobana().GetBankBilletAccounts().Single(a => a.Id == Run).AccountNumber);
    }

    [Fact]
    public void BoletoBradesco_issues_the_slip_to_the_bill_payer_with_fine_and_interest()
    {
        var user = new User { Name = "Cliente Ação", Document = "11222333000181" };
        var address = new UserAddress { Street = "Rua A, 10", City = "Londrina", State = "Paraná", Postcode = "86010-000", County = "Centro" };
        var bill = new Bill { Code = 42, Value = 12345, CreationTime = new DateTime(2024, 3, 1, 15, 0, 0, DateTimeKind.Utc), DueTime = new DateTime(2024, 3, 10, 15, 0, 0, DateTimeKind.Utc) };
        var states = new List<StateData> { new() { Name = "paraná", Code = "PR" }, new() { Name = "São Paulo", Code = "SP" } };

        var slip = BoletoBradesco.Get(user, [], new UserTelephone { Number = "43999990000" }, address, bill, states).Boleto;

        Assert.Equal((123.45m, "00000000042", "86010000", "PR", "1234", "0067890"), (slip.ValorTitulo, slip.NossoNumero, slip.Sacado.Endereco.CEP, slip.Sacado.Endereco.UF, slip.Banco.Cedente.ContaBancaria.Agencia, slip.Banco.Cedente.ContaBancaria.Conta));
        Assert.Equal((2.469m, 0.037035m), (slip.ValorMulta, slip.ValorJurosDia));
        Assert.Contains("Cobrar multa de R$ 2", slip.MensagemInstrucoesCaixa);
        Assert.Throws<Exception>(() => BoletoBradesco.Get(user, [], new UserTelephone(), address, new Bill { Code = 1, DueTime = bill.DueTime, CreationTime = bill.CreationTime }, states));
    }

    [Theory]
    [InlineData("1n", "ic-new-moon gray-moon")]
    [InlineData("OW_01D", "sunny")]
    [InlineData("unknown", null)]
    public void WeatherProvider_draws_the_icon_of_either_provider_code(string code, string expected)
    {
        var classes = WeatherProvider.GetIconClasses(code);

        if (expected == null) Assert.Empty(classes);
        else Assert.Contains(expected, classes);
    }

    [Fact]
    public void KobanaBankBilletAccountsProxy_keeps_the_accounts_and_lists_them_for_a_new_billet()
    {
        var proxy = new KobanaBankBilletAccountsProxy();
        proxy.Insert(new KobanaBankBilletAccounts { Id = Run + 1, AccountNumber = "kobana" + Run });

        var accounts = (List<KobanaBankBilletAccounts>)proxy.NewKobanaBillet(new KobanaBillet());

        Assert.Contains(accounts, a => a.AccountNumber == "kobana" + Run);
    }

    // ---- storage ----

    [Fact]
    public async Task S3Utility_uploads_a_public_file_gives_a_download_link_and_deletes_it()
    {
        var s3 = new S3Utility();
        var content = Encoding.UTF8.GetBytes("relatório " + Run);

        var stored = s3.Upload("Relatórios Mensais", $"Frota {Run}.CSV", new MemoryStream(content));
        Assert.Equal(($"/relatorios-mensais/frota-{Run}.CSV", $"https://norvelix-local.s3.amazonaws.com/relatorios-mensais/frota-{Run}.CSV"), (stored.Path, stored.Url));
        Assert.Equal(content, await Web.GetByteArrayAsync(stored.Url));
        Assert.Equal(content, await Web.GetByteArrayAsync(s3.DownloadLink("Relatórios Mensais", $"Frota {Run}.CSV", TimeSpan.FromMinutes(5))));

        await s3.Delete("Relatórios Mensais", $"Frota {Run}.CSV");
        Assert.Equal(HttpStatusCode.NotFound, (await Web.GetAsync(stored.Url)).StatusCode);
    }

    [Fact]
    public async Task S3MultipartUploader_uploads_the_parts_and_completes_them_into_one_file()
    {
        var uploader = new S3MultipartUploader("norvelix-local", $"Video-{Run}.mp4", "Videos/");
        byte[] first = Encoding.ASCII.GetBytes(new string('a', 1024)), second = Encoding.ASCII.GetBytes("fim " + Run);

        Assert.NotEmpty(await uploader.InitiateAsync());
        await uploader.UploadPartAsync(first, 1);
        await uploader.UploadPartAsync(second, 2);
        var location = await uploader.CompleteAsync();

        Assert.Equal($"https://norvelix-local.s3.amazonaws.com/videos/video-{Run}.mp4", location);
        Assert.Equal(first.Concat(second), await Web.GetByteArrayAsync(location));
    }

    // ---- maps ----

    [Fact]
    public async Task GoogleNew_geocodes_reverse_geocodes_and_routes()
    {
        var address = await GoogleNew.Get(-23.561414, -46.655881);
        Assert.Equal(("Avenida Paulista", "1578", "São Paulo", "01310-200"), (address.Street, address.StreetNumber, address.City, address.Postcode));

        var found = await GoogleNew.Get("Avenida Atlântica, 1702, Rio de Janeiro");
        Assert.Equal((-22.967088, -43.178606), (found.Point.Latitude, found.Point.Longitude));
        Assert.Equal("ZERO_RESULTS", (await GoogleNew.Get("Rua Inexistente " + Run, silentError: true)).Status);

        var route = await GoogleNew.GetDirection(new PointData { Latitude = -23.561414, Longitude = -46.655881 }, new PointData { Latitude = -23.41976, Longitude = -46.46133 }, []);
        var leg = route.Routes.Single().Legs.Single();
        Assert.InRange(leg.Distance.Value, 24_000, 26_000);
        Assert.StartsWith("Rodovia Presidente Dutra", leg.EndAddress);
    }

    [Fact]
    public async Task OpenCage_reverse_geocodes_and_geocodes()
    {
        var reverse = (await OpenCage.Get(-25.429596, -49.271272)).FirstAddress;
        Assert.Equal(("Rua XV de Novembro", "300", "Curitiba", "80020-310"), (reverse.Street, reverse.StreetNumber, reverse.City, reverse.Postcode));

        var found = await OpenCage.Get("Rodovia Presidente Dutra, Guarulhos");
        Assert.Equal(((string)null, -23.41976), (found.FirstAddress.StreetNumber, found.FirstAddress.Point.Latitude));

        Assert.Empty((await OpenCage.Get("Rua Inexistente " + Run)).Results);
    }

    // ---- Google Calendar and Gmail (the service account embedded from Common's License/) ----

    [Fact]
    public void GoogleApi_inserts_reads_updates_and_removes_a_calendar_event()
    {
        var user = $"agenda{Run}@torveren.example";
        var calendar = new GoogleApi(GoogleApi.Service.Calendar, user);
        var start = new DateTime(2031, 3, 10, 13, 0, 0, DateTimeKind.Utc);

        var id = calendar.InsertCalendarEvent(new Event { Summary = "Revisão " + Run, Start = new() { DateTime = start }, End = new() { DateTime = start.AddHours(1) }, Attendees = [new() { Email = "cliente@example.com" }] }).Id;
        var read = calendar.GetCalendarEvent(id);
        Assert.Equal(("Revisão " + Run, start), (read.Summary, read.Start.DateTime.Value.ToUniversalTime()));
        Assert.Equal(["cliente@example.com", user], read.Attendees.Select(a => a.Email));

        read.Summary = "Revisão adiada";
        read.Start.DateTime = start.AddDays(1);
        read.End.DateTime = start.AddDays(1).AddHours(1);
        calendar.UpdateCalendarEvent(read);
        var updated = calendar.GetCalendarEvent(id);
        Assert.Equal(("Revisão adiada", start.AddDays(1)), (updated.Summary, updated.Start.DateTime.Value.ToUniversalTime()));

        calendar.RemoveCalendarEvent(id);
        Assert.Null(calendar.GetCalendarEvent(id));
    }

    [Fact]
    public void GoogleApi_reads_the_unread_gmail_messages_with_their_attachments_and_marks_one_read()
    {
        var user = $"caixa{Run}@torveren.example";
        var logo = System.Convert.ToBase64String(Encoding.UTF8.GetBytes("logo " + Run));
        OutsideWeb.Seed("gmail",
            new { to = user, from = "Fornecedor <nf@fornecedor.example>", subject = "Nota " + Run, text = "Segue a nota", html = "<p>Segue a nota</p><img src=\"cid:logo1\">",
                attachments = new[] { new { filename = "logo.png", mimeType = "image/png", contentId = "logo1", data = logo } } },
            new { to = user, from = "avisos@example.com", subject = "Aviso " + Run, html = "<p>Aviso</p>" },
            new { to = "outro@torveren.example", from = "avisos@example.com", subject = "Outra caixa " + Run, html = "<p>Aviso</p>" });
        var gmail = new GoogleApi(GoogleApi.Service.Gmail, user);

        var messages = gmail.GetGmailMessages();
        Assert.Equal(["Aviso " + Run, "Nota " + Run], messages.Select(m => m.Subject).Order());
        var nota = messages.Single(m => m.Subject == "Nota " + Run);
        Assert.Equal(("nf@fornecedor.example", $"<p>Segue a nota</p><img src=\"data:image/png;base64, {logo}\">"), (nota.From, nota.Body));
        var attachment = Assert.Single(nota.Attachments);
        Assert.Equal(("logo1", "image/png", logo), (attachment.Id, attachment.MimeType, attachment.Data));

        gmail.MarkGmailMessageAsRead(nota.Id);
        Assert.Equal(["Aviso " + Run], gmail.GetGmailMessages().Select(m => m.Subject));
    }

    // ---- messages and commands ----

    [Fact]
    public async Task SendToEseye_posts_each_text_to_the_sim_and_the_status_query_finds_it()
    {
        var messageId = "M" + Run;
        var simcards = new SimcardProxy();

        Assert.True(await simcards.SendToEseye(["*SET#APN", "*REBOOT"], "4477009" + Run, messageId));

        Assert.Equal([("4477009" + Run, "*SET#APN"), ("4477009" + Run, "*REBOOT")],
            OutsideWeb.Sent("eseye").Where(m => (string)m["message_id"] == messageId).Select(m => ((string)m["destination"], (string)m["text"])));
        Assert.Equal("SENT", await simcards.GetStatusEseye(messageId));
    }

    [Fact]
    public void SendMXTDriverLibrary_posts_the_driver_keys_in_both_byte_orders_to_Denox()
    {
        var device = new Device { ID = ObjectId.GenerateNewId(), Name = "Caminhão " + Run, Plate = Plate('D') };
        List<_torveRen.Common.Domain.Driver> drivers = [new() { iButton = "123456" }, new() { iButton = "12" }, new() { iButton = null }];

        Assert.True(CommonCommands.SendMXTDriverLibrary([], drivers, device));

        var sent = OutsideWeb.Sent("denox").Single(x => (string)x["fileName"] == device.NameFormatted);
        Assert.Equal(("local", 1), ((string)sent["auth"]["applicationId"], (int)sent["companyId"]));
        Assert.Equal(["123456", "1088553216"], sent["userList"].Select(u => (string)u["userCode"]));
    }
}

/// <summary>Replaces the static configuration, so it runs alone and restores the local one.</summary>
[Collection(LocalServices.Name)]
public class AwsSecretGatewayTests
{
    [Fact]
    public async Task AddNorvelixCoreFromAwsSecretAsync_loads_the_configuration_stored_in_the_secret()
    {
        var name = "norvelix/tests/" + Guid.NewGuid().ToString("N");
        using var secrets = new AmazonSecretsManagerClient(RegionEndpoint.USEast1);
        await secrets.CreateSecretAsync(new CreateSecretRequest
        {
            Name = name,
            SecretString = JsonConvert.SerializeObject(new { NorvelixCore = new { CommandQueue = new { Server = "queue.local", QueuePort = 5999 }, Denox = new { CompanyId = "42" } } }),
        });
        try
        {
            var services = new ServiceCollection();
            await services.AddNorvelixCoreFromAwsSecretAsync(name, "us-east-1");

            var current = NorvelixCoreConfiguration.Current;
            Assert.Equal(("queue.local", 5999, "42"), (current.CommandQueue.Server, current.CommandQueue.QueuePort, current.Denox.CompanyId));
            Assert.Same(current, services.BuildServiceProvider().GetRequiredService<NorvelixCoreOptions>());
            await Assert.ThrowsAsync<ResourceNotFoundException>(() => new ServiceCollection().AddNorvelixCoreFromAwsSecretAsync(name + "-missing", "us-east-1"));
        }
        finally
        {
            LocalServices.Configure();
            await secrets.DeleteSecretAsync(new DeleteSecretRequest { SecretId = name });
        }
    }
}
