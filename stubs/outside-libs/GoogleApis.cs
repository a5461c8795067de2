// Stand-in for the Google.Apis.Calendar.v3 and Google.Apis.Gmail.v1 packages (not served here):
// the services, requests and data types that Gateway/GoogleApi.cs and Data's Email/Sender.cs use.
// Each Execute() makes the REST call the API documents (JSON, camelCase), authorised by the
// initializer's credential (a Google.Apis.Auth ITokenAccess); an error status throws
// GoogleApiException with that status.
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Google.Apis.Replacement
{
    internal static class Rest
    {
        private static readonly HttpClient client = new();

        private static readonly JsonSerializerSettings settings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };

        internal static T Send<T>(BaseClientService.Initializer initializer, string service, HttpMethod method, string url, object body = null)
        {
            using var request = new HttpRequestMessage(method, url);
            if (initializer.HttpClientInitializer is ITokenAccess credential)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", credential.GetAccessTokenForRequestAsync(url).GetAwaiter().GetResult());
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body, settings), Encoding.UTF8, "application/json");

            using var response = client.Send(request);
            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                throw new GoogleApiException(service, $"{(int)response.StatusCode} {text}") { HttpStatusCode = response.StatusCode };
            return typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text, settings);
        }

        internal static string Query(params (string name, object value)[] parameters) =>
            string.Join("&", parameters.Where(p => p.value != null).Select(p => $"{p.name}={WebUtility.UrlEncode(p.value is bool b ? (b ? "true" : "false") : p.value.ToString())}"));
    }

    public abstract class Request<T>
    {
        private readonly BaseClientService.Initializer initializer;
        private readonly string service;
        private readonly HttpMethod method;
        private readonly object body;

        protected Request(BaseClientService.Initializer initializer, string service, HttpMethod method, object body = null)
        {
            this.initializer = initializer;
            this.service = service;
            this.method = method;
            this.body = body;
        }

        protected abstract string Url { get; }

        public T Execute() => Rest.Send<T>(initializer, service, method, Url, body);
    }

    internal sealed class FixedRequest<T> : Request<T>
    {
        private readonly string url;

        internal FixedRequest(BaseClientService.Initializer initializer, string service, HttpMethod method, string url, object body = null)
            : base(initializer, service, method, body) => this.url = url;

        protected override string Url => url;
    }
}

namespace Google.Apis.Calendar.v3
{
    using Google.Apis.Calendar.v3.Data;
    using Google.Apis.Replacement;

    public class CalendarService
    {
        internal const string BaseUri = "https://www.googleapis.com/calendar/v3/";

        public CalendarService(BaseClientService.Initializer initializer)
        {
            Events = new EventsResource(initializer);
        }

        public EventsResource Events { get; }

        public static class Scope
        {
            public const string Calendar = "https://www.googleapis.com/auth/calendar";
            public const string CalendarEvents = "https://www.googleapis.com/auth/calendar.events";
            public const string CalendarEventsReadonly = "https://www.googleapis.com/auth/calendar.events.readonly";
            public const string CalendarReadonly = "https://www.googleapis.com/auth/calendar.readonly";
            public const string CalendarSettingsReadonly = "https://www.googleapis.com/auth/calendar.settings.readonly";
        }
    }

    public class EventsResource
    {
        private readonly BaseClientService.Initializer initializer;

        internal EventsResource(BaseClientService.Initializer initializer) => this.initializer = initializer;

        private static string Url(string calendarId, string eventId = null) =>
            $"{CalendarService.BaseUri}calendars/{Uri.EscapeDataString(calendarId)}/events" + (eventId == null ? "" : "/" + Uri.EscapeDataString(eventId));

        public Request<Event> Get(string calendarId, string eventId) => new FixedRequest<Event>(initializer, "calendar", HttpMethod.Get, Url(calendarId, eventId));

        public Request<Event> Insert(Event body, string calendarId) => new FixedRequest<Event>(initializer, "calendar", HttpMethod.Post, Url(calendarId), body);

        public Request<Event> Update(Event body, string calendarId, string eventId) => new FixedRequest<Event>(initializer, "calendar", HttpMethod.Put, Url(calendarId, eventId), body);

        public Request<string> Delete(string calendarId, string eventId) => new FixedRequest<string>(initializer, "calendar", HttpMethod.Delete, Url(calendarId, eventId));
    }
}

namespace Google.Apis.Calendar.v3.Data
{
    public class Event
    {
        public string Id { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public EventDateTime Start { get; set; }
        public EventDateTime End { get; set; }
        public IList<EventAttendee> Attendees { get; set; }
    }

    public class EventDateTime
    {
        public DateTime? DateTime { get; set; }
    }

    public class EventAttendee
    {
        public string Email { get; set; }
    }
}

namespace Google.Apis.Gmail.v1
{
    using Google.Apis.Gmail.v1.Data;
    using Google.Apis.Replacement;

    public class GmailService
    {
        internal const string BaseUri = "https://gmail.googleapis.com/gmail/v1/";

        public GmailService(BaseClientService.Initializer initializer)
        {
            Users = new UsersResource(initializer);
        }

        public UsersResource Users { get; }

        public static class Scope
        {
            public const string MailGoogleCom = "https://mail.google.com/";
        }
    }

    public class UsersResource
    {
        internal UsersResource(BaseClientService.Initializer initializer) => Messages = new MessagesResource(initializer);

        public MessagesResource Messages { get; }

        public class MessagesResource
        {
            private readonly BaseClientService.Initializer initializer;

            internal MessagesResource(BaseClientService.Initializer initializer)
            {
                this.initializer = initializer;
                Attachments = new AttachmentsResource(initializer);
            }

            public AttachmentsResource Attachments { get; }

            internal static string Url(string userId, string path = "") => $"{GmailService.BaseUri}users/{Uri.EscapeDataString(userId)}/messages{path}";

            public ListRequest List(string userId) => new(initializer, userId);

            public Request<Message> Get(string userId, string id) => new FixedRequest<Message>(initializer, "gmail", HttpMethod.Get, Url(userId, "/" + Uri.EscapeDataString(id)));

            public Request<Message> Modify(ModifyMessageRequest body, string userId, string id) =>
                new FixedRequest<Message>(initializer, "gmail", HttpMethod.Post, Url(userId, $"/{Uri.EscapeDataString(id)}/modify"), body);

            public class ListRequest : Request<ListMessagesResponse>
            {
                private readonly string userId;

                internal ListRequest(BaseClientService.Initializer initializer, string userId) : base(initializer, "gmail", HttpMethod.Get) => this.userId = userId;

                public string Q { get; set; }
                public bool? IncludeSpamTrash { get; set; }
                public string PageToken { get; set; }

                protected override string Url => MessagesResource.Url(userId, "?" + Rest.Query(("q", Q), ("includeSpamTrash", IncludeSpamTrash), ("pageToken", PageToken)));
            }

            public class AttachmentsResource
            {
                private readonly BaseClientService.Initializer initializer;

                internal AttachmentsResource(BaseClientService.Initializer initializer) => this.initializer = initializer;

                public Request<MessagePartBody> Get(string userId, string messageId, string id) =>
                    new FixedRequest<MessagePartBody>(initializer, "gmail", HttpMethod.Get, Url(userId, $"/{Uri.EscapeDataString(messageId)}/attachments/{Uri.EscapeDataString(id)}"));
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    public class ListMessagesResponse
    {
        public IList<Message> Messages { get; set; }
        public string NextPageToken { get; set; }
    }

    public class Message
    {
        public string Id { get; set; }
        public string ThreadId { get; set; }
        public long? InternalDate { get; set; }
        public MessagePart Payload { get; set; }
    }

    public class MessagePart
    {
        public string MimeType { get; set; }
        public IList<MessagePartHeader> Headers { get; set; }
        public MessagePartBody Body { get; set; }
        public IList<MessagePart> Parts { get; set; }
    }

    public class MessagePartHeader
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class MessagePartBody
    {
        public string AttachmentId { get; set; }
        public string Data { get; set; }
    }

    public class ModifyMessageRequest
    {
        public IList<string> RemoveLabelIds { get; set; }
    }
}
