using System.Text;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Security;
using _torveRen.Data.Caching;
using _torveRen.Data.Interfaces.User;
using _torveRen.Data.Proxies.Device;
using _torveRen.Data.Proxies.User;
using _torveRen.Data.Services.Users;
using MongoDB.Bson;
using Xunit;

namespace _torveRen.Tests;

/// <summary>
/// Users, their side records and the user services (Proxies/User, Services/Users) against the
/// local MongoDB and Redis of stubs/up.
/// </summary>
public class UserProxyTests
{
    private static readonly IUser users = new UserProxy();

    private static string NewId() => ObjectId.GenerateNewId().ToString();

    private static User NewUser(string companyId, string email = null) =>
        users.Add(companyId, "Ana", "Ana Ltda", false, "123.456.789-09", "12.345-x", email ?? $"U{Guid.NewGuid():N}@Example.com",
            "41999990000", " secret1 ", null, null, false, false);

    [Fact]
    public void A_user_is_created_and_found_by_email_and_password_of_its_company()
    {
        var companyId = NewId();
        var email = $"Ana{Guid.NewGuid():N}@Example.COM";
        var user = NewUser(companyId, email);

        // E-mail and documents are normalised; the password is kept trimmed and encrypted.
        Assert.Equal((email.ToLower(), "12345678909", "12345x", Cryptography.Encrypt("secret1")), (user.Email, user.Document, user.Document2, user.Password));
        Assert.Equal((EnumUserStatus.NOT_VERIFIED.ToInt(), EnumPrivilege.USER, ObjectId.Empty), (user.Status, user.Privileges, user.ID_User));
        Assert.Equal(user.ID, users.GetByEmailForAuthentication(companyId, email.ToUpper()).ID);
        Assert.Equal(user.ID, users.Get(companyId, email, "secret1").ID);
        Assert.Null(users.Get(companyId, email, "secret2"));
        // A plain user of another company is not found there.
        Assert.Null(users.GetByEmailForAuthentication(NewId(), email));

        // An access user under a master starts blocked as its sub-user.
        var sub = users.Add(companyId, "Bia", false, "98765432100", "", $"b{Guid.NewGuid():N}@example.com", "", "secret9", [EnumPermission.TRACKING_DASHBOARD], null, null, null, userId: user.ID_String);
        Assert.Equal((EnumUserStatus.BLOCKED.ToInt(), EnumPrivilege.SUB_USER), (sub.Status, sub.Privileges));
        Assert.Equal(sub.ID, Assert.Single(users.GetAllSubUsers(user.ID_String)).ID);
    }

    [Fact]
    public void Users_are_found_by_refresh_token_api_token_and_credential()
    {
        var id = NewUser(NewId()).ID_String;
        string refresh = NewId(), api = NewId();

        users.UpdateRefreshToken(id, refresh);
        users.UpdateApiToken(id, api);
        users.UpdateCredential(id, "erp", null, null);
        var credential = Assert.Single(users.Get(id).Credentials);

        Assert.Equal(id, users.GetByRefreshToken(refresh).ID_String);
        Assert.Equal(id, users.GetByToken(api).ID_String);
        Assert.Equal(id, users.GetByCredential(credential.Token).ID_String);
        Assert.Empty(credential.Devices);
        Assert.Null(users.GetByRefreshToken(NewId()));
        Assert.Null(users.Get(NewId()));
    }

    [Fact]
    public void Password_change_keeps_the_old_one_in_the_history_and_ends_its_expiry()
    {
        var companyId = NewId();
        var user = NewUser(companyId);
        var id = user.ID_String;
        var signIn = new UserAuthenticationService(new Company { Id = ObjectId.Parse(companyId) }, users);
        // A password never changed counts as expired.
        Assert.Equal(AuthCode.PasswordExpired, signIn.TrySignIn(user.Email, "secret1").Code);

        users.UpdatePassword(id, " newpass1 ", "secret1");
        users.UpdatePin(id, "4321");
        // Asking for the password on the cab app's login leaves no login without it.
        users.UpdateCabAppUsePasswordOnLogin(id, true);

        Assert.Equal(AuthCode.Success, signIn.TrySignIn(user.Email, "newpass1").Code);
        Assert.Null(users.Get(companyId, user.Email, "secret1"));
        var stored = users.Get(companyId, user.Email, "newpass1");
        Assert.Equal(new[] { Cryptography.Encrypt("secret1") }, stored.PasswordSecurity.History);
        Assert.NotNull(stored.PasswordSecurity.LastChange);
        Assert.Equal("4321", stored.Pin);
        Assert.False(stored.CabAppAllowLoginWithoutPassword);
    }

    [Fact]
    public void Permissions_change_forces_a_new_login_and_a_platform_administrator_signs_in_anywhere()
    {
        var user = NewUser(NewId());
        var id = user.ID_String;

        users.UpdatePermissions(id, EnumPrivilege.ADMINISTRATOR, [EnumPermission.ERP_ALL, EnumPermission.ERP_LEADS]);
        var stored = users.Get(id);
        Assert.Equal((EnumPrivilege.ADMINISTRATOR, true), (stored.Privileges, stored.RefreshLogin));
        Assert.Equal([EnumPermission.ERP_ALL, EnumPermission.ERP_LEADS], stored.Permissions);
        Assert.Equal(user.ID, users.GetByEmailForAuthentication(NewId(), user.Email).ID);

        users.LoginRefreshed(id);
        users.UpdatePermissions([id], [EnumPermission.TRACKING_DASHBOARD]);
        stored = users.Get(id);
        Assert.False(stored.RefreshLogin);
        Assert.Equal([EnumPermission.TRACKING_DASHBOARD], stored.Permissions);
    }

    [Fact]
    public void A_blocked_user_is_not_active_until_unblocked()
    {
        var companyId = NewId();
        var id = NewUser(companyId).ID_String;

        users.UpdateStatus(id, EnumUserStatus.BLOCKED, blockingObservation: "debt");
        var blocked = users.Get(id);
        Assert.False(users.IsActive(id));
        Assert.DoesNotContain(users.GetAllActive(companyId), x => x.ID_String == id);
        Assert.Equal("debt", blocked.BlockingObservation);
        Assert.NotNull(blocked.BlockingTime);

        // The full update without a status keeps the stored status and its BlockingTime.
        var updated = users.Update(companyId, id, "Ana", "", "", "", blocked.Email, "", null, 1, null, "", DateTime.UtcNow, "", [], false, false, false,
            default, false, false, "", false, default, 0, 0, false, false, default, false, false, default, false, null, NewId(), "Updater");
        Assert.Equal((EnumUserStatus.BLOCKED.ToInt(), blocked.BlockingTime), (updated.Status, updated.BlockingTime));

        users.UpdateStatus(id, EnumUserStatus.ACTIVE);
        var active = users.Get(id);
        Assert.True(users.IsActive(id));
        Assert.Contains(users.GetAllActive(companyId), x => x.ID_String == id);
        Assert.NotNull(active.ActivationTime);
        Assert.Equal(blocked.BlockingTime, active.BlockingTime);
    }

    [Fact]
    public void Push_notifications_reach_the_users_with_a_token_who_see_each_device()
    {
        var companyId = NewId();
        var owner = NewUser(companyId).ID_String;
        var shared = NewUser(NewId()).ID_String;
        var mapViewer = NewUser(companyId).ID_String;
        var withoutToken = NewUser(companyId).ID_String;
        var subUser = NewUser(NewId()).ID_String;
        foreach (var id in new[] { owner, shared, mapViewer, subUser })
            users.UpdateFcmToken(id, "fcm-" + id);
        users.UpdatePermissions(mapViewer, EnumPrivilege.AI_MAP_VIEW, []);
        var devices = new DeviceProxy();
        var device = devices.Add(companyId, EnumManufacturer.QUANTA, 1, NewId(), "", "", "", EnumDeviceStatus.ACTIVE, userId: owner);
        var other = devices.Add(companyId, EnumManufacturer.QUANTA, 1, NewId(), "", "", "", EnumDeviceStatus.ACTIVE, userId: withoutToken);
        // Nobody shared this one: it has no replication record, and reaches its owner, the map viewer and its sub-user.
        var unshared = devices.Add(companyId, EnumManufacturer.QUANTA, 1, NewId(), "", "", "", EnumDeviceStatus.ACTIVE, userId: owner);
        devices.AddSubUser(unshared.ID_String, subUser);
        var replications = new DeviceReplicationProxy();
        replications.Add(device.ID_String, owner, shared, false);
        replications.Add(other.ID_String, withoutToken, owner, false);
        var service = new UserPushNotificationService(users, devices, replications);

        var visible = service.GetUsersWithDevicesVisibility([device.ID_String, other.ID_String, unshared.ID_String])
            .ToDictionary(x => x.Key.ID_String, x => x.Value.Select(d => d.ID_String).OrderBy(d => d).ToList());

        var all = new[] { device.ID_String, other.ID_String, unshared.ID_String }.OrderBy(d => d).ToList();
        Assert.Equal(new Dictionary<string, List<string>> { [owner] = all, [shared] = [device.ID_String], [mapViewer] = all, [subUser] = [unshared.ID_String] }, visible);
        var forced = Assert.Single(service.ForcesAllDevicesVisibilityForAnUser(withoutToken, [device.ID_String]));
        Assert.Equal((withoutToken, device.ID_String), (forced.Key.ID_String, Assert.Single(forced.Value).ID_String));
    }

    [Fact]
    public void A_platform_membership_keeps_its_contract_and_the_latest_share_document_of_each_device()
    {
        IUserPlatformMembership proxy = new UserPlatformMembershipProxy();
        var userId = ObjectId.GenerateNewId();
        var deviceId = ObjectId.GenerateNewId();
        var when = DateTime.UtcNow;
        UserPlatformMembershipAttachment Attachment(UserPlatformMembershipAttachment.EType type, ObjectId? device, int minutes) =>
            new() { Type = type, DeviceId = device, WhenUtc = when.AddMinutes(minutes), Name = $"{type}.pdf", MimeType = "application/pdf", Content = [1, 2] };

        Assert.False(proxy.Exists(userId));
        proxy.Insert(new UserPlatformMembership { UserId = userId, WhenUtc = when, Input = new UserPlatformMembershipInfo { FullName = "Ana" } },
            [Attachment(UserPlatformMembershipAttachment.EType.CONTRACT, null, 0), Attachment(UserPlatformMembershipAttachment.EType.MACHINE_DATA_SHARE_ENABLED, deviceId, 0)]);
        proxy.DigitalContractShareDataChange(new UserPlatformMembershipAttachment
        {
            UserId = userId, DeviceId = deviceId, Type = UserPlatformMembershipAttachment.EType.MACHINE_DATA_SHARE_DISABLED, WhenUtc = when.AddMinutes(1), Name = "off.pdf", MimeType = "application/pdf", Content = [3],
        });

        Assert.True(proxy.Exists(userId));
        Assert.Equal("Ana", proxy.GetByUserId(userId).Input.FullName);
        Assert.Equal(3, proxy.GetAttachments(userId).Count);
        Assert.Equal("CONTRACT.pdf", proxy.GetContract(userId).Name);
        Assert.False(proxy.GetDeviceContract(userId, deviceId).IsEnabled);
        Assert.Equal("off.pdf", Assert.Single(proxy.GetDevicesContracts(userId)).Name);
    }

    [Fact]
    public void Addresses_and_telephones_are_kept_one_per_type()
    {
        var userId = NewId();
        var addresses = new UserAddressProxy();
        var telephones = new UserTelephoneProxy();

        addresses.Save(userId, "Rua A", "Curitiba", "PR", "80000", "", "BR", EnumAddressType.HOME, null);
        addresses.Save(userId, "Rua B", "Curitiba", "PR", "80000", "", "BR", EnumAddressType.HOME, null);
        addresses.Save(userId, "Rua C", "Curitiba", "PR", "80000", "", "BR", EnumAddressType.WORK, null);
        telephones.Save(userId, "(41) 3333-0000", EnumTelephoneType.HOME);
        telephones.Save(userId, "(41) 3333-1111", EnumTelephoneType.HOME);
        var mobile = Random.Shared.Next(10_000_000, 99_999_999);
        telephones.Save(userId, $"(41) 9{mobile / 10_000}-{mobile % 10_000:D4}", EnumTelephoneType.MOBILE);

        Assert.Equal(new[] { "Rua B", "Rua C" }, addresses.GetAll(userId).Select(x => x.Street).OrderBy(x => x));
        Assert.Equal("Rua B", addresses.Get(userId, EnumAddressType.HOME).Street);
        Assert.Equal(2, telephones.GetAll(userId).Count);
        Assert.Equal("(41) 3333-1111", telephones.Get(userId, EnumTelephoneType.HOME).Number);
        Assert.Equal(userId, Assert.Single(telephones.Get($"419{mobile}")).ID_User.ToString());
    }

    [Fact]
    public void Group_members_are_added_and_removed_from_every_group_of_the_owner()
    {
        var groups = new UserGroupProxy();
        var owner = NewId();
        string member = NewId(), stranger = NewId();
        var first = groups.Add(owner, " Drivers ", [EnumPermission.TRACKING_DASHBOARD], [], []);
        var second = groups.Add(owner, "Night shift", [], [], []);
        groups.AddUser(first.Id_String, member);
        groups.AddUser(second.Id_String, member);

        Assert.Equal(new[] { "Drivers", "Night shift" }, groups.GetAll(owner).Select(x => x.Name));
        Assert.True(groups.DoesUserBelongToAnyGroup(owner, member));
        Assert.False(groups.DoesUserBelongToAnyGroup(owner, stranger));
        // The whole name is matched, ignoring case; a part of it is not a group.
        Assert.True(groups.IsGroup(owner, "NIGHT shift"));
        Assert.False(groups.IsGroup(owner, "night"));

        groups.DeleteFromAnyGroup(member, owner);
        Assert.False(groups.DoesUserBelongToAnyGroup(owner, member));
        Assert.All(groups.GetAll(owner), x => Assert.Empty(x.Users));
    }

    [Fact]
    public void A_user_file_is_stored_in_GridFS_rewritten_and_deleted()
    {
        var files = new UserFileProxy();
        var file = files.Add(NewId(), "invoice-" + NewId(), "PDF", 5, new MemoryStream(Encoding.UTF8.GetBytes("hello")), EnumFileType.INVOICE_SERVICE, nakedText: "nota fiscal");
        var gridFsId = file.ID_File.ToString();

        Assert.Equal(("pdf", EnumFileType.INVOICE_SERVICE.ToInt()), (files.Get(file.ID_String).Extension, files.Get(file.ID_String).Type));
        Assert.True(files.Exists(file.Name));
        Assert.Equal("hello", Encoding.UTF8.GetString(users.GetGridFs(gridFsId)));
        Assert.Equal(file.ID_File, files.GetGridFs(gridFsId).Id);

        files.UpdateStream(gridFsId, Encoding.UTF8.GetBytes("bye"));
        Assert.Equal("bye", Encoding.UTF8.GetString(users.GetGridFs(gridFsId)));

        files.Delete(file.ID_String);
        Assert.Null(files.Get(file.ID_String));
        Assert.Null(files.GetGridFs(gridFsId));
    }

    [Fact]
    public void The_user_change_stream_reports_a_new_user()
    {
        using var cursor = new UserProxy().Watch();
        var user = NewUser(NewId());

        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (DateTime.UtcNow < deadline && cursor.MoveNext())
        {
            var change = cursor.Current.FirstOrDefault(x => x.DocumentKey["_id"] == user.ID);
            if (change == null)
                continue;
            Assert.Equal(user.Email, change.FullDocument.Email);
            return;
        }
        Assert.Fail("the insert of the user was not reported");
    }

    [Fact]
    public async Task A_users_points_of_interest_are_filtered_by_the_area_types_asked_for()
    {
        var userId = NewUser(NewId()).ID_String;
        string wanted = NewId(), other = NewId();
        var points = new PointOfInterestProxy();
        var kept = points.Add(userId, "P1", "Cliente", "", 200, new PointData { Latitude = -25.43, Longitude = -49.27 }, wanted, 15, [], []);
        points.Add(userId, "P2", "Oficina", "", 200, new PointData { Latitude = -25.44, Longitude = -49.28 }, other, 15, [], []);

        var found = await UserCache.GetPointsAndGeo(userId, [wanted]);

        Assert.Equal(kept.ID_String, Assert.Single(found).Id);
    }
}
