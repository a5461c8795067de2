using System.Text;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Proxies.General;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;
using TimeZone = _torveRen.Common.Domain.TimeZone;

namespace _torveRen.Tests;

/// <summary>
/// The proxies of Proxies/General against the local MongoDB and Redis of stubs/up.
/// </summary>
public class GeneralProxyTests
{
    public GeneralProxyTests() => CacheConnection.Environment = CacheConnection.CacheEnvironment.Development;

    private static string NewId() => ObjectId.GenerateNewId().ToString();
    private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N");

    #region Companies and company finance

    [Fact]
    public async Task A_company_is_added_configured_and_seen_by_the_cached_company_list()
    {
        var proxy = new CompanyProxy();
        await CompanyCache.GetCompanies();
        var name = Unique("company");
        proxy.Add(name, "Social", 12345678000190, 1, 2, "Rua A", "Cidade", "SP", 1000000, "a@b.c", new List<CompanyTelephone>(), "acme.example.com", "#fff");

        // The write clears the cached list, so the new company shows up there too.
        var company = (await CompanyCache.GetCompanies()).Single(x => x.Name == name);
        var id = company.Id.ToString();
        proxy.AddLicenseCode(id, "a", "1");
        proxy.AddLicenseCodes(id, new Dictionary<string, string> { ["b"] = "2" });
        proxy.AddBrand(id, "Kuhn");
        proxy.AddBrand(id, "Kuhn");
        Assert.Equal(new[] { "x" }, proxy.AddTypeAndModels(id, new Types { Type = default, Models = new List<string> { "x" } }));
        Assert.Equal(new[] { "x", "y" }, proxy.AddTypeAndModels(id, new Types { Type = default, Models = new List<string> { "x", "y" } }));
        Assert.True(proxy.UpdateDefaultAlerts(id, "T7", 3, 90, 10, 60, true));
        Assert.True(proxy.UpdateAlertsValue(id, 4, 80, null, null, false));
        proxy.UpdateRenovationDuration(id, 12);

        company = proxy.GetById(id);
        Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, company.LicenseCodes);
        Assert.Equal(new List<string> { "Kuhn" }, company.Brands);
        Assert.Equal(12, company.RenovationDuration);
        var alert = proxy.GetDefaultAlerts(id)["T7"].Alerts["3"];
        Assert.Equal((90, 10, 60, true), (alert.MaxValue, alert.MinValue, alert.Timer, alert.IsCabinAlertEnabled));
        Assert.Equal(80, proxy.GetAlertsValue(id)["4"].MaxValue);

        Assert.True(proxy.DeleteDefaultAlertSetting(id, "T7"));
        proxy.DeleteRenovationDuration(id);
        company = proxy.GetById(id);
        Assert.Empty(company.DefaultAlerts);
        Assert.Null(company.RenovationDuration);
        Assert.False(proxy.UpdateDefaultAlerts(NewId(), "T7", 3, 90, null, null, false));
    }

    [Fact]
    public void The_conciliation_report_sums_categorised_entries_by_local_month()
    {
        var proxy = new CompanyConciliationProxy();
        var category = NewId();
        // 31 Jan 22:00 in Brasília is 1 Feb 01:00 UTC: it belongs to January.
        var lateJanuary = new DateTime(2031, 2, 1, 1, 0, 0, DateTimeKind.Utc);
        proxy.Add(EnumBank.ITAU, "o", "l", "d", "c", Guid.NewGuid().ToString(), "late january", 100, true, false, "", category, "Rent", lateJanuary);
        proxy.Add(EnumBank.ITAU, "o", "l", "d", "c", Guid.NewGuid().ToString(), "february", 50, true, false, "", category, "Rent", lateJanuary.AddDays(3));
        proxy.Add(EnumBank.ITAU, "o", "l", "d", "c", Guid.NewGuid().ToString(), "uncategorised", 7, true, false, "", null, null, lateJanuary);

        var report = proxy.GetReport(new Interval(lateJanuary.AddDays(-1), lateJanuary.AddDays(5))).Where(x => x.CategoryId == category).ToList();

        Assert.Equal(new[] { (1, 100), (2, 50) }, report.OrderBy(x => x.Date).Select(x => (x.Date.Month, x.Value)));
    }

    [Fact]
    public void Company_expenses_still_open_or_awaiting_receipt_are_due()
    {
        var proxy = new CompanyExpenseProxy();
        var receipt = Unique("r");
        var open = proxy.Add(NewId(), NewId(), NewId(), receipt, 1000, 0, default, 1, "open", null, DateTime.UtcNow, DateTime.UtcNow.AddDays(5), EnumExpenseStatus.OPENED);
        var waiting = proxy.Add(NewId(), NewId(), NewId(), receipt + "w", 1000, 0, default, 1, "waiting", null, DateTime.UtcNow, DateTime.UtcNow.AddDays(5), EnumExpenseStatus.PAID_WAITING_RECEIPT);
        var paid = proxy.Add(NewId(), NewId(), NewId(), receipt + "p", 1000, 0, default, 1, "paid", null, DateTime.UtcNow, DateTime.UtcNow.AddDays(5), EnumExpenseStatus.PAID);

        var due = proxy.GetAllDue().Select(x => x.ID).ToList();

        Assert.Contains(open.ID, due);
        Assert.Contains(waiting.ID, due);
        Assert.DoesNotContain(paid.ID, due);
        var category = new TransactionCategoryProxy().Add(NewId(), Unique("cat"), true, false);
        Assert.Equal(category.ID, new TransactionCategoryProxy().GetByName(category.Name).ID);
    }

    #endregion

    #region Bills, payments, contracts, proposals

    private static Bill AddBill(string userId, EnumBillType type = EnumBillType.TRACKING_SERVICE, DateTime? due = null) => new BillProxy().Add(
        userId, NewId(), null, new List<ObjectId>(), false, 1, 1, 10000, 0, 0, "bill", due ?? DateTime.UtcNow.AddDays(10), null,
        default, type, EnumBillPaymentType.BILLET, 5, default, false, true, new Dictionary<string, string>(), new List<BillDevice>(), false, 0, "w");

    [Fact]
    public void A_bill_is_open_until_paid_and_then_counts_as_paid()
    {
        var proxy = new BillProxy();
        var userId = NewId();
        var bill = AddBill(userId);

        Assert.Equal(bill.ID, Assert.Single(proxy.GetAll(userId)).ID);
        Assert.Equal(bill.ID, proxy.GetFirstDueTime(userId).ID);
        proxy.MarkAsPaid(bill.ID.ToString(), NewId(), null, DateTime.UtcNow);

        Assert.Empty(proxy.GetAll(userId));
        var paid = Assert.Single(proxy.GetAllPaid(userId, new Interval(DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5))));
        Assert.Equal((EnumBillStatus.ACCEPTED, 10000), (paid.Status, paid.PaidValue));
        Assert.Single(paid.History);
        Assert.Equal(bill.ID, proxy.GetLastDueTimeOfTrackingService(userId).ID);

        // An open bill 30 days overdue, with no history yet, counts as expired.
        var overdue = AddBill(NewId(), due: DateTime.UtcNow.AddDays(-30));
        Assert.Contains(proxy.GetAllExpired(), x => x.ID == overdue.ID);
    }

    [Fact]
    public void Cancelling_a_bill_stamps_the_time_and_drops_it_from_open_and_tracking_bills()
    {
        var proxy = new BillProxy();
        var userId = NewId();
        var bill = AddBill(userId);

        var cancelled = proxy.UpdateStatus(bill.ID.ToString(), NewId(), EnumBillStatus.CANCELLED);

        Assert.NotNull(cancelled.CancellationTime);
        Assert.Empty(proxy.GetAll(userId));
        Assert.Null(proxy.GetLastDueTimeOfTrackingService(userId));
        Assert.False(proxy.IsPlanInAnyBill(userId, NewId(), bill.DueTime));
    }

    [Fact]
    public void A_payment_starts_submitted_and_is_listed_once_accepted()
    {
        var proxy = new PaymentProxy();
        var userId = NewId();
        var payment = proxy.Add(userId, NewId(), "c", 1000, 950, 50, 1, 0, "4111", "plan", default, default, default, default, DateTime.UtcNow, null, null);

        Assert.Equal((int)EnumPaymentStatus.SUBMITTED, proxy.Get(payment.ID.ToString()).Status);
        Assert.Empty(proxy.GetAll(userId));
        proxy.UpdateStatus(payment.ID.ToString(), "tid", EnumPaymentStatus.ACCEPTED);

        Assert.Equal("tid", Assert.Single(proxy.GetAll(userId)).TID);
    }

    [Fact]
    public void A_contract_goes_from_draft_to_signed_file_to_archived()
    {
        var proxy = new ContractProxy();
        var userId = NewId();
        proxy.Add(NewId(), userId, "User", NewId(), "Creator", "content", default, null, null);
        var contract = Assert.Single(proxy.GetAll(userId));
        Assert.Equal(EnumContractStatus.AWAITING_SIGNATURE, contract.Status);

        proxy.UploadContract(NewId(), "Updater", contract.Id.ToString(), new MemoryStream(Encoding.UTF8.GetBytes("signed")));
        contract = proxy.Get(contract.Id.ToString());
        Assert.Equal(EnumContractStatus.AWAITING_SIGNATURE_REVIEW, contract.Status);
        Assert.Equal("signed", Encoding.UTF8.GetString(proxy.GetFile(contract.FileId.ToString())));

        proxy.ArchiveContract(NewId(), "Updater", contract.Id.ToString());
        Assert.Equal(EnumContractStatus.ARCHIVED, proxy.Get(contract.Id.ToString()).Status);

        // Terms are deleted by their sequential Number, not their unique Code.
        proxy.AddReratification(contract.Id.ToString(), NewId(), "Creator", DateTime.Now, 0, 0, 0, 100, 12, false, "first");
        proxy.AddReratification(contract.Id.ToString(), NewId(), "Creator", DateTime.Now, 0, 0, 0, 200, 12, false, "second");
        proxy.DeleteTermOfContract(contract.Id.ToString(), 1);
        Assert.Equal(2, Assert.Single(proxy.Get(contract.Id.ToString()).Terms).Number);
    }

    [Fact]
    public void A_proposal_keeps_its_attachment_in_gridfs_until_closed()
    {
        var proxy = new ProposalProxy();
        var userId = NewId();
        var stream = new MemoryStream(Encoding.UTF8.GetBytes("proposal"));
        stream.Position = stream.Length;
        var proposal = proxy.Add(userId, "a@b.c", "11", "Name", "Subject", "Msg", new List<DeviceProposalData>(), "p.pdf", "PDF", stream, DateTime.UtcNow, "c");

        Assert.Equal("pdf", proposal.Extension);
        Assert.Equal(proposal.ID, Assert.Single(proxy.GetAll(userId, EnumProposalStatus.SUBMITTED, new Paging(1, 10))).ID);
        Assert.Equal(proposal.ID_File, proxy.GetGridFs(proposal.ID_File.ToString()).Id);
        proxy.Close(proposal.ID.ToString(), "won", EnumProposalStatus.DEAL);
        Assert.Empty(proxy.GetAll(userId, EnumProposalStatus.SUBMITTED, new Paging(1, 10)));
    }

    #endregion

    #region Service orders

    private static ServiceOrder AddOrder(ServiceOrderProxy proxy, string companyId, EnumServiceOrderType type = EnumServiceOrderType.MAINTENANCE) => proxy.Add(
        companyId, null, NewId(), "Truck", NewId(), "User", NewId(), "Creator", null, null, null, null, "Rua A", type, null, null,
        null, null, new List<KeyValueData<string, string>>(), "obs", "resp");

    [Fact]
    public void A_service_order_is_numbered_moved_through_its_statuses_and_counted()
    {
        var proxy = new ServiceOrderProxy();
        var companyId = NewId();
        var first = AddOrder(proxy, companyId);
        var second = AddOrder(proxy, companyId);

        Assert.Equal(first.Number + 1, second.Number);
        Assert.Equal(EnumServiceOrderStatus.NEW_REQUEST, first.Status);
        Assert.Equal(2, proxy.GetTotal(companyId, EnumServiceOrderStatus.NEW_REQUEST));
        Assert.Equal(2, proxy.GetAllByCreationTime(companyId, [EnumServiceOrderStatus.NEW_REQUEST], [EnumServiceOrderType.MAINTENANCE],
            new Interval(DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(5))).Count);

        proxy.UpdateStatus(NewId(), "Updater", first.Id.ToString(), EnumServiceOrderStatus.SCHEDULED);
        proxy.ServiceStart(NewId(), "Installer", first.Id.ToString(), DateTime.Now);
        proxy.ServiceFinish(NewId(), "Installer", first.Id.ToString(), DateTime.Now.AddHours(1), 5000);

        var finished = proxy.Get(first.Id.ToString());
        Assert.Equal((EnumServiceOrderStatus.FINISH, 5000), (finished.Status, finished.Expense.Service));
        Assert.NotNull(finished.StartTime);
        Assert.Equal(1, proxy.GetTotal(companyId, EnumServiceOrderStatus.FINISH));
        Assert.Equal(1, proxy.GetTotal(companyId, EnumServiceOrderStatus.NEW_REQUEST));
    }

    [Fact]
    public void Cancelled_orders_are_counted_listed_and_skipped_under_one_status()
    {
        var proxy = new ServiceOrderProxy();
        var companyId = NewId();
        var order = AddOrder(proxy, companyId);
        proxy.UpdateStatus(NewId(), "Updater", order.Id.ToString(), EnumServiceOrderStatus.SCHEDULED);
        proxy.Cancel(NewId(), "Updater", order.Id.ToString());

        // Cancel (.3), the company lists (.6) and the last-not-cancelled read (.7) agree on one stored value.
        Assert.Equal(EnumServiceOrderStatus.CANCELLED, proxy.Get(order.Id.ToString()).Status);
        Assert.Equal(1, proxy.GetTotal(companyId, EnumServiceOrderStatus.CANCELLED));
        Assert.Single(proxy.GetAllByCompany(companyId, EnumServiceOrderStatus.CANCELLED));
        Assert.Null(proxy.GetLastNotCanceled(order.DeviceId.ToString()));

        // An order cancelled before anything happened is left ready to uninstall, flagged as cancelled.
        var fresh = AddOrder(proxy, companyId);
        proxy.Cancel(NewId(), "Updater", fresh.Id.ToString());
        fresh = proxy.Get(fresh.Id.ToString());
        Assert.Equal((EnumServiceOrderStatus.READY_TO_UNINSTALL, true), (fresh.Status, fresh.DoCancel));
        Assert.Equal(fresh.Id, proxy.GetLastNotCanceled(fresh.DeviceId.ToString()).Id);
    }

    [Fact]
    public void Orders_with_a_pending_payment_order_are_counted_and_listed_alike()
    {
        var proxy = new ServiceOrderProxy();
        var companyId = NewId();
        var orders = new[] { AddOrder(proxy, companyId), AddOrder(proxy, companyId), AddOrder(proxy, companyId) };
        proxy.AddPaymentOrder(NewId(), "Creator", orders.Take(2).Select(x => x.Id.ToString()).ToList(), DateTime.Now.AddDays(3));
        var paymentOrderId = proxy.Get(orders[0].Id.ToString()).PaymentOrder.Id.ToString();

        Assert.Equal(EnumPaymentOrderStatus.OPENED, proxy.Get(orders[1].Id.ToString()).PaymentOrder.Status);
        Assert.Equal(2, proxy.GetTotalPayment(companyId));
        Assert.Equal(2, proxy.GetAllPayment(companyId).Count);

        proxy.UpdatePayment(NewId(), "Creator", paymentOrderId, null, DateTime.UtcNow, true, EnumPaymentOrderStatus.PAID);
        Assert.Equal(0, proxy.GetTotalPayment(companyId));
        Assert.Empty(proxy.GetAllPayment(companyId));
    }

    [Fact]
    public void A_production_order_without_installer_or_assignee_puts_its_orders_in_production()
    {
        var proxy = new ServiceOrderProxy();
        var companyId = NewId();
        var orders = new[] { AddOrder(proxy, companyId), AddOrder(proxy, companyId) };
        proxy.AddProductionOrder(NewId(), "Creator", orders.Select(x => x.Id.ToString()).ToList(), "", null, null, null,
            null, "Rua A", null, default, "Rua B", "resp");

        var stored = orders.Select(x => proxy.Get(x.Id.ToString())).ToList();
        Assert.All(stored, x => Assert.Equal((EnumServiceOrderStatus.IN_PRODUCTION, null, null), (x.Status, x.InstallerId, x.AssignedToId)));
        Assert.Single(stored.Select(x => x.ProductionOrder.Id).Distinct());
    }

    [Fact]
    public void The_sla_leaves_out_the_time_an_order_waits_for_the_client()
    {
        var proxy = new ServiceOrderProxy();
        var order = AddOrder(proxy, NewId());
        proxy.UpdateStatus(NewId(), "Updater", order.Id.ToString(), EnumServiceOrderStatus.WITHOUT_PREDICTION);
        var start = proxy.Get(order.Id.ToString()).StartSlaStop;
        Assert.NotNull(start);

        // Pausing the paused order again keeps the pause running from its first start.
        Thread.Sleep(10);
        proxy.UpdateStatus(NewId(), "Updater", order.Id.ToString(), EnumServiceOrderStatus.WITHOUT_PREDICTION);
        Assert.Equal(start, proxy.Get(order.Id.ToString()).StartSlaStop);

        proxy.UpdateStatus(NewId(), "Updater", order.Id.ToString(), EnumServiceOrderStatus.SCHEDULED);

        order = proxy.Get(order.Id.ToString());
        Assert.Null(order.StartSlaStop);
        Assert.Equal(start, Assert.Single(order.SlaStops).Start);

        // Orders leaving their pauses together each get only their own interval.
        var ids = new[] { order.Id.ToString(), AddOrder(proxy, NewId()).Id.ToString() };
        var starts = ids.Select(id =>
        {
            proxy.UpdateStatus(NewId(), "Updater", id, EnumServiceOrderStatus.WITHOUT_PREDICTION);
            return proxy.Get(id).StartSlaStop.Value;
        }).ToList();
        proxy.Update(NewId(), "Updater", ids.ToList(), EnumServiceOrderStatus.SCHEDULED, null);
        Assert.Equal(starts, ids.Select(id => proxy.Get(id).SlaStops.Last().Start));
    }

    #endregion

    #region Leads, contacts, tickets, calls

    private static Lead AddLead(string userId, string document, EnumLeadStatus status, List<string> watchers = null) => new LeadProxy().Add(
        userId, default, Unique("Lead "), document, "lead@example.com", "Contact", 3, "11999990000", null, null, "01000000", "Rua A", "Centro", "Cidade", "SP", "first", status, null, watchers ?? new List<string>());

    [Fact]
    public void A_lead_is_tracked_by_status_owner_and_watchers_and_counted_per_status()
    {
        var proxy = new LeadProxy();
        var userId = NewId();
        var watcher = NewId();
        var company = AddLead(userId, "11.222.333/0001-81", EnumLeadStatus.CREATED, new List<string> { watcher });
        var person = AddLead(userId, "111.444.777-35", EnumLeadStatus.CREATED);

        Assert.True(company.IsCompany);
        Assert.False(person.IsCompany);
        Assert.Equal("11222333000181", company.Document);
        proxy.Update(company.ID.ToString(), userId, EnumLeadStatus.CONTACTED);
        proxy.Assign(person.ID.ToString(), userId);

        Assert.Equal(company.ID, Assert.Single(proxy.GetAll(watcher, EnumLeadStatus.CONTACTED)).ID);
        Assert.Equal(EnumLeadStatus.OPENNED.ToInt(), proxy.Get(person.ID.ToString()).Status);
        var stats = proxy.GetUserCurrentStatistics(userId).ToDictionary(x => (EnumLeadStatus)x.Status, x => x.Total);
        Assert.Equal(new Dictionary<EnumLeadStatus, int> { [EnumLeadStatus.CONTACTED] = 1, [EnumLeadStatus.OPENNED] = 1 }, stats);

        proxy.Update(company.ID.ToString(), userId, EnumLeadStatus.CONVERTED);
        Assert.Equal(person.ID.ToString(), Assert.Single(proxy.Search(person.Name)).ID);
        Assert.Empty(proxy.Search(company.Name));
    }

    [Fact]
    public void Contacts_tickets_and_calls_are_recorded_and_listed()
    {
        var contacts = new ContactProxy();
        var contact = contacts.Add("Name", "a@b.c", "11", "Hello");
        Assert.True(contacts.Get(contact.ID.ToString()).IsOpened);
        contacts.Close(contact.ID.ToString());
        Assert.False(contacts.Get(contact.ID.ToString()).IsOpened);

        var tickets = new TicketProxy();
        var userId = NewId();
        var ticket = tickets.Add(userId, "User", null, NewId(), "Creator", NewId(), NewId(), "Type", "Subject", Unique("p"), "Title", "Message", null, true, null, null, null, null, null);
        Assert.Equal(ticket.ID, Assert.Single(tickets.GetAll(userId, true)).ID);
        tickets.Update(ticket.ID.ToString(), NewId(), "Support", null, "Done", null, false);
        Assert.Empty(tickets.GetAll(userId, true));
        Assert.Equal("Support", Assert.Single(tickets.GetAll(userId, false)).UpdaterName);

        var calls = new CallProxy();
        calls.Add(userId, true, "L1", "11999990000", DateTime.UtcNow.AddHours(-2), DateTime.UtcNow.AddHours(-1));
        var latest = calls.Add(userId, false, "L1", "11999990001", DateTime.UtcNow.AddMinutes(-30), DateTime.UtcNow);
        Assert.Equal(latest.ID, Assert.Single(calls.GetAll(userId, new Paging(1, 1))).ID);
        Assert.Equal(2, calls.GetAll(userId, new Paging(1, 10)).Count);
    }

    #endregion

    #region Mail and SMS queues, report scheduling

    [Fact]
    public void A_queued_email_is_sent_retried_and_dropped_after_ten_attempts()
    {
        var proxy = new OutgoingEmailProxy();
        var userId = ObjectId.GenerateNewId();
        var email = new OutgoingEmail { Id = ObjectId.GenerateNewId(), UserId = userId, Mail = new OutgoingEmail.EmailMessage { To = "a@b.c" }, Status = OutgoingEmail.EmailStatus.ToBeSent, NextTryTime = DateTime.UtcNow.AddMinutes(-1), CreationTime = DateTime.UtcNow, UpdateTime = DateTime.UtcNow };
        proxy.Insert(new List<OutgoingEmail> { email });
        bool Queued() => proxy.GetAllToBeSent(100000).Any(x => x.Id == email.Id);

        Assert.True(Queued());
        proxy.UpdateSendingStatus(email.Id.ToString(), OutgoingEmail.EmailStatus.Error, true, DateTime.UtcNow.AddMinutes(10));
        Assert.False(Queued());
        for (var i = 0; i < 10; i++)
            proxy.UpdateSendingStatus(email.Id.ToString(), OutgoingEmail.EmailStatus.Error, true, DateTime.UtcNow.AddMinutes(-1));
        Assert.False(Queued());
        Assert.Equal(11, proxy.Get(email.Id.ToString()).Attempts);
    }

    [Fact]
    public void A_queued_sms_is_retried_three_times_and_leaves_the_queue_once_sent()
    {
        var proxy = new OutgoingSmsProxy();
        var sms = proxy.Add(NewId(), "(11) 99999-0000", "hi", false);
        var retried = proxy.Add(NewId(), "11999990001", "hi", false);
        bool Queued(OutgoingSms x) => proxy.GetAllToBeSent(100000).Any(y => y.Id == x.Id);

        Assert.Equal("11999990000", sms.Number);
        Assert.Equal(EnumSmsStatus.SENT, proxy.Add(NewId(), "1", "eseye", false, isEseye: true).Status);
        Assert.True(Queued(sms));
        proxy.MarkAsSent(sms.Id.ToString(), "m1");
        Assert.False(Queued(sms));
        for (var i = 0; i < 3; i++) proxy.MarkAsNotSent(retried.Id.ToString(), "busy");
        Assert.True(Queued(retried));
        proxy.MarkAsNotSent(retried.Id.ToString(), "busy");
        Assert.False(Queued(retried));
    }

    [Fact]
    public void Reports_are_scheduled_per_time_zone_and_automatic_reports_remember_the_last_send()
    {
        var schedules = new ScheduleReportProxy();
        var userId = ObjectId.GenerateNewId();
        var zone = Unique("Zone/");
        var report = new ScheduleReport { Id = ObjectId.GenerateNewId(), UserId = userId, Recipient = new List<ScheduleReportRecipient>(), Devices = new List<ScheduleReportDevice>(), TimeZoneInfoId = zone, PeriodStartTime = DateTime.UtcNow };
        schedules.Add(report);
        schedules.UpdateLastSent(report.Id.ToString(), new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc));

        Assert.Equal(report.Id, Assert.Single(schedules.GetAllByTimeZone(zone)).Id);
        Assert.Equal(new DateTime(2030, 1, 1), schedules.Get(report.Id.ToString()).LastSent);
        Assert.Equal("E. South America Standard Time", schedules.TimeZoneOrDefault(new ScheduleReport()).Id);

        var automatic = new AutomaticReportProxy();
        automatic.Add(userId.ToString(), NewId(), "Updater", new List<EnumReportType> { EnumReportType.DEVICE }, new List<EnumReportPeriodicity> { EnumReportPeriodicity.DAILY },
            new Dictionary<string, string>(), new List<string>(), new List<string> { "a@b.c" }, "body", "obs", new List<EnumEventLogType>());
        var saved = Assert.Single(automatic.GetAll(userId.ToString()));
        automatic.Update(saved.Id.ToString(), new DateTime(2030, 1, 2, 0, 0, 0, DateTimeKind.Utc));
        Assert.Equal(new DateTime(2030, 1, 2), automatic.Get(saved.Id.ToString()).LastSentTime);
    }

    #endregion

    #region Fleet stock

    [Fact]
    public void Stock_is_added_updated_with_its_history_and_discarded()
    {
        var proxy = new _torveRen.Data.Proxies.User.UserStockProxy();
        var userId = NewId();
        proxy.Add(userId, NewId(), "Creator", EnumUserStockStatus.STOCK, NewId(), "Diesel", null, null, "Posto", null, null, "NF-1", 1000, 500000, DateTime.UtcNow);
        var stock = Assert.Single(proxy.GetAll(userId, EnumUserStockStatus.STOCK, receiptNumber: "nf-1"));

        proxy.Update(stock.Id.ToString(), NewId(), "Updater", EnumUserStockStatus.IN_USE, stock.UserProductId.ToString(), "Diesel", null, "Posto", NewId(), "Truck", "NF-1", 800, 500000, stock.DateOfPurchase);
        proxy.UpdateLiters(stock.Id.ToString(), NewId(), "Updater", "abastecimento", 600);
        stock = proxy.Get(stock.Id.ToString());
        Assert.Equal((EnumUserStockStatus.IN_USE, 600, "Truck"), (stock.Status, stock.Liters, stock.DeviceName));
        Assert.True(stock.TimeLine.Count > 3);

        proxy.Delete(stock.Id.ToString(), NewId(), "Updater");
        stock = Assert.Single(proxy.GetAll(userId));
        Assert.Equal((EnumUserStockStatus.DISCARDED, ObjectId.Empty), (stock.Status, stock.DeviceId));
    }

    #endregion

    #region Farms, crops, prescriptions, weather stations

    [Fact]
    public void Farms_crops_and_prescriptions_are_kept_per_user()
    {
        var userId = ObjectId.GenerateNewId();
        var farms = new FarmProxy();
        var farm = new Farm { Id = ObjectId.GenerateNewId(), UserId = userId, Name = "Farm", IsActive = true, Points = new List<PointData>() };
        farms.Insert(farm);
        farm.Name = "Renamed";
        farm.UserId = ObjectId.GenerateNewId();
        farms.Update(farm);
        var stored = Assert.Single(farms.GetAll(userId.ToString()));
        Assert.Equal("Renamed", stored.Name);

        var crops = new CropProxy();
        var crop = new Crop { Id = ObjectId.GenerateNewId(), UserId = userId, Culture = new CropCulture { Name = "Soja" }, StartDate = new DateTime(2030, 9, 1), Areas = new List<CropArea>() };
        crops.Insert(crop);
        crops.AddArea(crop.Id.ToString(), new CropArea { AreaId = ObjectId.GenerateNewId(), Name = "Talhão 1" });
        Assert.Equal("Talhão 1", Assert.Single(crops.Get(crop.Id.ToString()).Areas).Name);

        var prescriptions = new PrescriptionProxy();
        prescriptions.Insert(new Prescription { Id = ObjectId.GenerateNewId(), UserId = userId, PrescriptionType = EnumPrescriptionType.SEED, DatePrescription = DateTime.UtcNow });
        prescriptions.Insert(new Prescription { Id = ObjectId.GenerateNewId(), UserId = userId, PrescriptionType = EnumPrescriptionType.SPRAY, DatePrescription = DateTime.UtcNow });
        Assert.Equal(EnumPrescriptionType.SEED, Assert.Single(prescriptions.GetAll(userId.ToString(), EnumPrescriptionType.SEED)).PrescriptionType);

        farms.Delete(farm.Id.ToString());
        Assert.Empty(farms.GetAll(userId.ToString()));
    }

    [Fact]
    public void Weather_stations_are_listed_by_type_and_deactivated_on_delete()
    {
        var proxy = new WeatherStationProxy();
        var userId = NewId();
        var cloud = proxy.Insert(userId, 1, "Cidade", "SP", -23.5f, -46.6f);
        var local = proxy.Insert(userId, 2, "Cidade", "SP", -23.5f, -46.6f, EWeatherStationType.ON_PREMISSE);

        Assert.Equal(cloud.Id, Assert.Single(proxy.GetAll(userId)).Id);
        Assert.Equal(local.Id, Assert.Single(proxy.GetAll(userId, true, EWeatherStationType.ON_PREMISSE)).Id);
        Assert.Equal(2, proxy.GetAll(userId, true, null).Count);
        Assert.Equal(OpenWeatherCity(proxy.InsertOpenWeather(userId, "Outra", "MG", 1, 1)), WeatherStationProxy.OpenWeatherDefaultCityId);

        proxy.Delete(cloud.Id.ToString());
        Assert.False(proxy.Get(cloud.Id.ToString()).IsActive);
        Assert.Single(proxy.GetAll(userId, false));
    }

    private static int OpenWeatherCity(WeatherStation station) => station.Location.CityId;

    #endregion

    #region Reference data and change streams

    [Fact]
    public void Countries_states_time_zones_and_holidays_are_stored_and_looked_up()
    {
        var countries = new CountryProxy();
        var country = new Country { Id = ObjectId.GenerateNewId(), Name = Unique("Country"), Code = 55, Initials = "BR" };
        countries.Insert(country);
        Assert.Equal(country.Id, countries.GetByName(country.Name).Id);

        var stateName = Unique("State");
        new StateProxy().Add(stateName, "SP", "São Paulo", new List<City> { new City { Code = 1, Name = "Campinas" } });
        Assert.Equal("Campinas", Assert.Single(new StateProxy().GetAll().Single(x => x.Name == stateName).Cities).Name);

        var zones = new TimeZoneProxy();
        var zone = new TimeZone { Id = ObjectId.GenerateNewId(), Name = Unique("Zone"), Abbreviation = "BRT", Correction = "-3" };
        zones.Insert(zone);
        Assert.Equal("BRT", zones.GetByName(zone.Name).Abbreviation);

        // Stored as 06:00 Brasília time; a user's holiday on a public holiday's day replaces it.
        var holidays = new HolidayProxy();
        var userId = NewId();
        var christmas = holidays.Add(userId, "Natal da empresa", "", new DateTime(2030, 12, 25));
        Assert.Equal(new DateTime(2030, 12, 25, 9, 0, 0), christmas.Date);
        var all = holidays.GetAll(userId).Where(x => x.Date.Date == new DateTime(2030, 12, 25)).ToList();
        Assert.Equal("Natal da empresa", Assert.Single(all).Name);
    }

    [Fact]
    public void The_test_collection_change_stream_reports_an_insert()
    {
        using var cursor = new TestProxy().Watch(1, new ChangeStreamOptions { MaxAwaitTime = TimeSpan.FromSeconds(1) });
        var connection = _torveRen.Data.Framework.Context.MongoConnectionNew.Instance;
        var item = new Test { Id = ObjectId.GenerateNewId(), Client = 1, Index = 7 };
        connection.sessionHandle.Client.GetDatabase(connection.mongoManager.Database).GetCollection<Test>(nameof(Test)).InsertOne(item);

        var deadline = DateTime.UtcNow.AddSeconds(15);
        ChangeStreamDocument<Test> change = null;
        while (change == null && DateTime.UtcNow < deadline && cursor.MoveNext())
            change = cursor.Current.FirstOrDefault(x => x.FullDocument?.Id == item.Id);

        Assert.Equal((ChangeStreamOperationType.Insert, 7), (change.OperationType, change.FullDocument.Index));
    }

    #endregion

    #region Processed notations

    [Fact]
    public void A_manual_notation_replaces_the_run_of_automatic_stops_and_moves_before_it_up_to_the_limit()
    {
        var deviceId = NewId();
        var t0 = new DateTime(2031, 3, 4, 11, 0, 0, DateTimeKind.Utc);
        var proxy = new ProcessedNotationProxy();
        // Oldest first: a manual notation, then Parado (10003), Deslocando/Manobra (10002), Parado.
        foreach (var (minute, code) in new[] { (0, 7), (10, 10003), (20, 10002), (30, 10003) })
            proxy.Insert(new ProcessedNotation
            {
                Id = ObjectId.GenerateNewId(), DeviceId = ObjectId.Parse(deviceId), Flag = new DeviceMessageNew.FlagData(), PositionDateTime = t0.AddMinutes(minute),
                NextPositionDateTime = t0.AddMinutes(minute + 10), ProcessingIntervalStart = t0, ProcessingIntervalEnd = t0.AddHours(1),
                Telemetry = new NotationTelemetryData { Latitude = -25.43, Longitude = -49.27, Notation = new Notation { Code = code, Name = "n" + code } },
            });
        var lunch = new Notation { Code = 42, Name = "Almoço" };

        Assert.Equal(ProcessedNotationReplacementStatus.SafetyLimitExceeded, proxy.ReplaceConsecutiveWithoutSpecificNotationsBeforeManualStop(deviceId, t0.AddMinutes(40), lunch, 2).Status);
        var replaced = proxy.ReplaceConsecutiveWithoutSpecificNotationsBeforeManualStop(deviceId, t0.AddMinutes(40), lunch, 3);

        Assert.Equal((ProcessedNotationReplacementStatus.Replaced, 3), (replaced.Status, replaced.CandidateCount));
        Assert.Equal([7, 42, 42, 42], proxy.GetByDevice(deviceId).OrderBy(x => x.PositionDateTime).Select(x => x.Telemetry.Notation.Code));
    }

    #endregion
}
