/*
 * Sends push notifications through Firebase Cloud Messaging, keeping one messaging client for each
 * company label and app type pair. Notify builds a multicast message whose data carries an app
 * deep link, then asks GetMessaging for a client. GetMessaging returns a cached client or calls
 * SetupMessaging, which loads embedded service-account credentials and creates a named FirebaseApp
 * under a lock. The created app is recorded in a static dictionary, and that dictionary and the
 * cache are shared by the whole process.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using FirebaseAdmin;
using FirebaseAdmin.Messaging;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Json;
using LazyCache;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _torveRen.Data.Framework.Notification;

public static class Fcm
{
    private static readonly object _syncObject = new object();
    private static readonly string jsonFile = "firebase-api";
    private static readonly LazyCache.IAppCache cache = new CachingService();
    /// <summary>
    /// Keyed as "{label}-{appType}". FirebaseApp.Create rejects a name already in use, so a repeat
    /// setup for the same key must reuse the stored app.
    /// </summary>
    private static readonly Dictionary<string, FirebaseApp> firebaseApps = new Dictionary<string, FirebaseApp>();
    private static JsonCredentialParameters config;

    /// <summary>
    /// Passes no company, so the default credential file is chosen and the image path gets an empty
    /// label segment.
    /// </summary>
    public static async Task<BatchResponse> Notify(List<string> clientToken, string title, string body, string messageId)
    {
        return await Notify(clientToken, title, body, messageId, null);
    }

    public static async Task<BatchResponse> Notify(List<string> clientToken, string title, string body,
        string messageId, Company company, EnumAppType appType = EnumAppType.Fleet, string deviceId = null, EnumDriverAppModules? module = null)
    {
        // ToString on the nullable yields the enum member name, lowercased here. With no module,
        // the driver link has no first path segment.
        var appModule = module.HasValue ? module.ToString().ToLower() : string.Empty;
        var secondLevelRoute = !string.IsNullOrEmpty(deviceId) ? $"/{deviceId}" : string.Empty;

        MulticastMessage message = new MulticastMessage()
        {
            Tokens = clientToken,
            Notification = new FirebaseAdmin.Messaging.Notification()
            {
                Title = title,
                Body = body,
                ImageUrl = "https://cloud.telemetry.example/label/" + company?.Label + "/notification.png"
            },
            Data = new Dictionary<string, string>()
                {
                    { "link", appType == EnumAppType.Fleet ? $"fleetApp://mensagens/{messageId}" : $"driverApp://{appModule}{secondLevelRoute}" },
                }
        };

        // SendEachForMulticastAsync sends one request per token and reports each token's success
        // or failure in the BatchResponse.
        var response = await GetMessaging(company, appType).SendEachForMulticastAsync(message);

        return response;
    }

    private static FirebaseMessaging GetMessaging(Company company, EnumAppType appType)
    {
        // The key embeds the label and the app type, so each pair gets its own client. A null
        // company shares the entry that has an empty label.
        return cache.GetOrAdd($"fcm-instance-{company?.Label}-{appType}", () =>
        {
            // Return the 'firebase' instance from the LazyCache
            return SetupMessaging(company, appType);
        });
    }

    private static FirebaseMessaging SetupMessaging(Company company, EnumAppType appType)
    {
        lock (_syncObject)
        {
            var key = $"{company?.Label}-{appType}";
            if (firebaseApps.TryGetValue(key, out var firebaseApp))
            {
                return FirebaseMessaging.GetMessaging(firebaseApp);
            }
            // A null company or the label "torveren" selects the base file, with "-driver"
            // appended for Driver apps. Any other label uses the "-norvelix" file for every app
            // type.
            var json = TemplateManager.GetEmbeddedFile(jsonFile + (company == null || company.Label == "torveren" ? (appType == EnumAppType.Driver ? "-driver" : string.Empty) : "-norvelix"), TemplateManager.EnumAssemblyFileType.Json, "_torveRen.Common.License");
            config = NewtonsoftJsonSerializer.Instance.Deserialize<JsonCredentialParameters>(json);
            var initializer = new ServiceAccountCredential.Initializer(config.ClientEmail)
            {
                ProjectId = config.ProjectId
            }.FromPrivateKey(config.PrivateKey);
            
            var googleCredential = GoogleCredential.FromServiceAccountCredential(new ServiceAccountCredential(initializer));

            var app = FirebaseApp.Create(new AppOptions
            {
                Credential = googleCredential,
            }, key);

            firebaseApps[key] = app;

            return FirebaseMessaging.GetMessaging(app);
        }
    }
}
