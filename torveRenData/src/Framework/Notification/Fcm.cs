/*
 * Sends Firebase Cloud Messaging multicast notifications, with a separate Firebase app for each
 * company label and app type. Notify builds the message, including a deep link whose form depends
 * on the app type, and then asks GetMessaging for a messaging client. GetMessaging keeps one
 * client per label and app type in a LazyCache cache. On a cache miss, SetupMessaging loads an
 * embedded service-account JSON, builds credentials and registers a named FirebaseApp. The lock
 * and the app dictionary in SetupMessaging make sure each app name is created only once, even when
 * a cache entry is built again.
 */
using FirebaseAdmin.Messaging;
using FirebaseAdmin;
using Google.Apis.Auth.OAuth2;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LazyCache;
using _torveRen.Common.Utilities;
using Google.Apis.Json;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Framework.Notification
{
    public static class Fcm
    {
        /// <summary>
        /// Guards firebaseApps and config, which SetupMessaging reads and writes inside the lock.
        /// </summary>
        private static object _syncObject = new object();
        private static readonly string jsonFile = "firebase-api";
        private static readonly IAppCache cache = new CachingService();
        /// <summary>
        /// Keeps each created app under the name "{label}-{appType}", so a rebuilt cache entry
        /// reuses the existing app instead of creating a second app with the same name.
        /// </summary>
        private static readonly Dictionary<string, FirebaseApp> firebaseApps = new Dictionary<string, FirebaseApp>();
        /// <summary>
        /// Overwritten on every new app setup inside the lock; it carries only the credentials for
        /// the app being created at that moment.
        /// </summary>
        private static JsonCredentialParameters config;

        public static async Task<BatchResponse> Notify(List<string> clientToken, string title, string body, string messageId)
        {
            // Passes a null company, so the default app type (FLEET_APP) applies and the label
            // part of the cache key, app name and image path is empty.
            return await Notify(clientToken, title, body, messageId, null);
        }

        public static async Task<BatchResponse> Notify(List<string> clientToken, string title, string body, string messageId, Company company, EnumAppType appType = EnumAppType.FLEET_APP, string deviceId = null, EnumDriverAppModules? module = null)
        {
            string formatedModuleName = module.HasValue ? module.ToString().ToLower() : string.Empty;
            string device = !string.IsNullOrEmpty(deviceId) ? $"/{deviceId}" : string.Empty;
            // messageId appears only in the fleet link, while deviceId and module appear only in
            // the driver link, so callers need to supply the values their app type uses.
            MulticastMessage message = new MulticastMessage
            {
                Tokens = clientToken,
                Notification = new FirebaseAdmin.Messaging.Notification
                {
                    Title = title,
                    Body = body,
                    ImageUrl = $"https://cloud.tracking.example/label/{company?.Label}/notification.png"
                },
                Data = new Dictionary<string, string>
                {
                    { "link", appType == EnumAppType.FLEET_APP ? $"fleetApp://mensagens/{messageId}" : $"driverApp://{formatedModuleName}{device}" }
                }
            };

            // The BatchResponse holds a result for each token, so callers can check individual
            // token failures there.
            return await GetMessaging(company, appType).SendEachForMulticastAsync(message);
        }

        private static FirebaseMessaging GetMessaging(Company company, EnumAppType appType)
        {
            // Key example: company label "x" and FLEET_APP give "fcm-instance-x-FLEET_APP". A null
            // company gives "fcm-instance--FLEET_APP", which is shared with any label that is
            // empty.
            return cache.GetOrAdd($"fcm-instance-{company?.Label}-{appType}", () =>
            {
                return SetupMessaging(company, appType);
            });
        }

        private static FirebaseMessaging SetupMessaging(Company company, EnumAppType appType)
        {
            lock (_syncObject)
            {
                // Uses the same label and app type pair as the cache key, minus the prefix. It
                // also serves as the FirebaseApp name.
                string firebaseApp = $"{company?.Label}-{appType}";
                if (firebaseApps.TryGetValue(firebaseApp, out FirebaseApp appFound))
                {
                    return FirebaseMessaging.GetMessaging(appFound);
                }

                // A null company or the "torveren" label picks "firebase-api" for the fleet app
                // and "firebase-api-driver" for the driver app. Any other label picks
                // "firebase-api-norvelix", whatever the app type.
                string embededFile = TemplateManager.GetEmbeddedFile($"{jsonFile}{((company == null || company.Label == "torveren") ? appType == EnumAppType.DRIVER_APP ? "-driver" : string.Empty : "-norvelix")}", TemplateManager.EnumAssemblyFileType.dll, "_torveRen.Common.License");
                // The embedded JSON must provide the client email, project id and private key,
                // because those three fields build the service-account credential below.
                config = NewtonsoftJsonSerializer.Instance.Deserialize<JsonCredentialParameters>(embededFile);
                var credential = GoogleCredential.FromServiceAccountCredential(new ServiceAccountCredential(
                  new ServiceAccountCredential
                    .Initializer(config.ClientEmail)
                  {
                      ProjectId = config.ProjectId
                  }
                  .FromPrivateKey(config.PrivateKey)));

                // Naming the app with firebaseApp keeps the apps for different labels and app
                // types apart inside the Firebase SDK.
                var firebaseAppInstance = FirebaseApp.Create(new AppOptions
                {
                    Credential = credential
                }, firebaseApp);

                // Stored before returning, so the TryGetValue check above finds this app on any
                // later setup for the same name.
                firebaseApps[firebaseApp] = firebaseAppInstance;
                return FirebaseMessaging.GetMessaging(firebaseAppInstance);
            }
        }
    }
}
