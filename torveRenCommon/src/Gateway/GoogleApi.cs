/*
 * Wraps the Google Calendar and Gmail client libraries behind a service account that acts as one
 * user. The constructor reads an embedded JSON credential resource and builds only the service
 * chosen by the Service argument, so calling a method of the other service dereferences a null
 * field and throws. Calendar methods act on one fixed calendar id. Gmail reading goes through
 * GmailParser, which downloads each message and walks its MIME tree for the HTML body and
 * attachments. It also inlines image attachments into that HTML as data URIs.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Json;
using Google.Apis.Services;
using _torveRen.Common.Log;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace _torveRen.Common.Gateway
{
    public class GoogleApi
    {
        #region Variables

        private readonly string userEmail;
        private CalendarService? calendarService;
        private GmailService? gmailService;
        private ServiceAccountCredential? credential;
        private GmailParser? gmailParser;
        readonly string jsonFile = "calendar-api";
        readonly string calendarId = "<CALENDAR_ID>";

        /// <summary>
        /// Service-account parameters read from the embedded resource; ClientEmail and PrivateKey
        /// build the credential for either service.
        /// </summary>
        readonly Google.Apis.Auth.OAuth2.JsonCredentialParameters config;

        public enum Service
        {
            Gmail,
            Calendar
        }

        #endregion Variables

        /// <summary>
        /// userEmail is both the account the credential acts as and the attendee added to calendar
        /// events.
        /// </summary>
        public GoogleApi(Service service, string userEmail)
        {
            this.userEmail = userEmail;
            var file = TemplateManager.GetEmbeddedFile(jsonFile, TemplateManager.EnumAssemblyFileType.Json, "_torveRen.Common.License");
            config = NewtonsoftJsonSerializer.Instance.Deserialize<JsonCredentialParameters>(file);
            switch (service)
            {
                case Service.Gmail:
                    LoadGmailService();
                    break;
                case Service.Calendar:
                    LoadCalendarService();
                    break;
            }
        }

        private void LoadCalendarService()
        {
            // Setting User makes the service account act as userEmail, so calendar calls run with
            // that user's access.
            credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(config.ClientEmail!)
            {
                Scopes = new List<string> { CalendarService.Scope.Calendar, CalendarService.Scope.CalendarEvents, CalendarService.Scope.CalendarEventsReadonly, CalendarService.Scope.CalendarReadonly, CalendarService.Scope.CalendarSettingsReadonly },
                User = userEmail
            }.FromPrivateKey(config.PrivateKey));

            // Create Calendar API service.
            calendarService = new CalendarService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "Calendar API"
            });
        }

        private void LoadGmailService()
        {
            credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer(config.ClientEmail!)
            {
                Scopes = new List<string> { GmailService.Scope.MailGoogleCom },
                User = userEmail
            }.FromPrivateKey(config.PrivateKey));

            // Create Gmail API service.
            gmailService = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "Gmail API"
            });
            // The parser shares this credential and service, so it reads mail of the same user.
            gmailParser = new GmailParser(credential, gmailService);
        }

        /// <summary>
        /// Returns null when the event does not exist (HTTP 404); any other API error is rethrown
        /// to the caller.
        /// </summary>
        public Event? GetCalendarEvent(string eventId)
        {
            try
            {
                return calendarService!.Events.Get(calendarId, eventId).Execute();
            }
            catch(Google.GoogleApiException ex)
            {
                if (ex.HttpStatusCode == System.Net.HttpStatusCode.NotFound) return null;
                throw;
            }
        }

        public Event InsertCalendarEvent(Event body)
        {
            // Adds userEmail as an attendee when it is missing; when Attendees is null, the event
            // is sent unchanged.
            if (body.Attendees != null && body.Attendees.All(x => x.Email != userEmail)) body.Attendees.Add(new EventAttendee { Email = userEmail });
            return calendarService!.Events.Insert(body, calendarId).Execute();
        }

        public string RemoveCalendarEvent(string eventId)
        {
            return calendarService!.Events.Delete(calendarId, eventId).Execute();
        }

        public Event UpdateCalendarEvent(Event body)
        {
            if(body.Attendees != null && body.Attendees.All(x => x.Email != userEmail)) body.Attendees.Add(new EventAttendee { Email = userEmail });
            // Update replaces the event named by body.Id, so body must carry that Id.
            return calendarService!.Events.Update(body, calendarId, body.Id).Execute();
        }

        /// <summary>
        /// Collects ids of unread messages outside spam and trash, following NextPageToken until
        /// none is returned, then fetches each message in full.
        /// </summary>
        public List<GmailMessage> GetGmailMessages()
        {
            var emailMessages = new List<Message>();
            UsersResource.MessagesResource.ListRequest request = gmailService!.Users.Messages.List(credential!.User);
            request.Q = "is:unread";
            request.IncludeSpamTrash = false;
            //Get messages
            do
            {
                try
                {
                    var response = request.Execute();
                    if (response.Messages != null && response.Messages.Count > 0) emailMessages.AddRange(response.Messages);
                    request.PageToken = response.NextPageToken;
                }
                catch (Exception e)
                {
                    // A failed page is only printed. PageToken is then left as it was, so a
                    // failure on the first page ends the loop with nothing gathered.
                    Console.WriteLine("An error occurred: " + e.Message);
                }
            } while (!string.IsNullOrEmpty(request.PageToken));
            var final = new List<GmailMessage>();
            foreach (var item in emailMessages)
            {
                // GmailParser.Get returns null on any error, so the returned list can hold null
                // entries despite its element type.
                final.Add(gmailParser!.Get(item.Id)!);
            }
            return final;
        }

        public void MarkGmailMessageAsRead(string messageId)
        {
            try
            {
                // Marking as read means removing the UNREAD system label; errors are printed, not
                // raised.
                gmailService!.Users.Messages.Modify(new ModifyMessageRequest { RemoveLabelIds = new List<string> { "UNREAD" } }, credential!.User, messageId).Execute();
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred: " + e.Message);
            }
        }

        #region Classes

        /// <summary>
        /// Turns a Gmail API message into a GmailMessage with a decoded HTML body and downloaded
        /// attachments. Each failure inside Get or GetAttachment is logged and reported as null.
        /// </summary>
        public class GmailParser
        {
            readonly ServiceAccountCredential credential;
            readonly GmailService service;

            public GmailParser(ServiceAccountCredential credential, GmailService service)
            {
                this.service = service;
                this.credential = credential;
            }

            public GmailMessage? Get(string messageId)
            {
                try
                {
                    GmailMessage? result = null;
                    Message message = service.Users.Messages.Get(credential.User, messageId).Execute();
                    if (message != null)
                    {
                        result = new GmailMessage
                        {
                            DateTime = message.InternalDate.HasValue ? DateTimeUtil.FromUnixTimestamp(message.InternalDate!.Value, true).ToLocal(Utilities.EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : null,
                            Id = message.Id,
                            ThreadId = message.ThreadId
                        };
                        // From e To
                        foreach (MessagePartHeader header in message.Payload.Headers)
                        {
                            // Header names are compared in lower case, so From and from both
                            // match; OnlyEmails pulls the addresses out of the header text.
                            if (header.Name.ToLower() == "from") result.From = header.Value.OnlyEmails().FirstOrDefault();
                            if (header.Name.ToLower() == "to") result.To = header.Value.OnlyEmails().ToList();
                            else if (header.Name.ToLower() == "subject") result.Subject = header.Value;
                            else if (header.Name.ToLower() == "return-path") result.ReplyTo = header.Value.OnlyEmails().ToList();
                        }
                        result.Payload = message.Payload;
                        //Body
                        var attachments = new List<GmailMessageAttachment>();
                        // GetBody fills attachments by reference while building the body, because
                        // attachment parts can sit at any depth of the tree.
                        result.Body = GetBody(result.Payload, ref attachments);

                        //Attachments
                        foreach (var attachement in attachments)
                        {
                            var data = GetAttachment(messageId, attachement.AttachementId);
                            if (data != null)
                            {
                                // Images referenced from the HTML as cid:<x-attachment-id> are
                                // replaced by data URIs holding their base64 data, so the body
                                // shows them without separate files.
                                if (attachement.MimeType.StartsWith("image")) result.Body = result.Body.Replace($"cid:{attachement.Id}", $"data:{attachement.MimeType};base64, {data}");
                                attachement.Data = data;
                            }
                        }
                        result.Attachments = attachments;
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                }
                return null;
            }

            /// <summary>
            /// Returns the attachment as standard base64 text, with padding restored by Decode,
            /// rather than bytes; that text is what the data URIs and the Data property hold.
            /// </summary>
            string? GetAttachment(string messageId, string attachmentId)
            {
                try
                {
                    string? result = null;
                    MessagePartBody attachPart = service.Users.Messages.Attachments.Get(credential.User, messageId, attachmentId).Execute();
                    if (attachPart != null) result = Decode(attachPart.Data);
                    return result;
                }
                catch (Exception ex)
                {
                    Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                }
                return null;
            }

            /// <summary>
            /// Depth-first walk. A part with children returns the concatenation of its children's
            /// results. A leaf returns its decoded HTML, or nothing for plain text, and records an
            /// attachment when its body has an AttachmentId.
            /// </summary>
            string GetBody(MessagePart parts, ref List<GmailMessageAttachment> attachments)
            {
                var result = string.Empty;
                if (parts.Parts != null)
                {
                    foreach (MessagePart subParts in parts.Parts)
                    {
                        result += GetBody(subParts, ref attachments);
                    }
                }
                else
                {
                    if (parts.Body.Data != null && parts.Body.AttachmentId == null && parts.MimeType == "text/plain") return result;
                    if (parts.Body.Data != null && parts.Body.AttachmentId == null && parts.MimeType == "text/html")
                    {
                        result = Encoding.UTF8.GetString(FromBase64(parts.Body.Data));
                    }
                    if (parts.Body.AttachmentId != null)
                    {
                        // First throws when an attachment part lacks the x-attachment-id header;
                        // Get catches that and returns null for the whole message.
                        var id = parts.Headers.First(x => x.Name.ToLower() == "x-attachment-id").Value;
                        attachments.Add(new GmailMessageAttachment { Id = id, AttachementId = parts.Body.AttachmentId, MimeType = parts.MimeType });
                    }
                }

                return result;
            }

            /// <summary>
            /// Gmail sends URL-safe base64, so Decode converts it before the standard decoder runs;
            /// the bytes are read as UTF-8 by GetBody.
            /// </summary>
            byte[] FromBase64(string input)
            {
                var decoded = Decode(input);
                return System.Convert.FromBase64String(decoded);
            }

            static string Encode(string input)
            {
                return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(input)).Replace('+', '-').Replace('/', '_').Replace("=", "");
            }

            /// <summary>
            /// Converts URL-safe base64 to standard base64 by restoring padding and mapping '-' to
            /// '+' and '_' to '/'.
            /// </summary>
            string Decode(string input)
            {
                // Google ignora os '='. Precisamos colocar de volta, senão ele retorna erro
                var missing = (input.Length % 4 == 0) ? 0 : 4 - (input.Length % 4);
                // Example: a 10-character input gives 10 % 4 = 2, so missing is 2 and two '=' are
                // appended, making 12 characters.
                var sb = new StringBuilder(input, input.Length + missing);
                sb.Append(string.Empty.PadRight(missing, '='));
                sb.Replace('-', '+');
                sb.Replace('_', '/');

                return sb.ToString();
            }
        }

        public class GmailMessage
        {
            public string? Id { get; set; }
            public string? ThreadId { get; set; }
            public string? From { get; set; }
            public List<string>? To { get; set; }
            public List<string>? ReplyTo { get; set; }
            public string? Subject { get; set; }
            /// <summary>
            /// Raw MIME tree as returned by the API, kept alongside the extracted fields.
            /// </summary>
            public MessagePart Payload { get; set; }
            public string Body { get; set; }
            public List<GmailMessageAttachment>? Attachments { get; set; }
            public DateTime? DateTime { get; set; }
        }

        public class GmailMessageAttachment
        {
            public string Id { get; set; }
            /// <summary>
            /// AttachementId is the Gmail API id used to download the data; Id is the
            /// x-attachment-id header value that cid: references in the HTML use.
            /// </summary>
            public string AttachementId { get; set; }
            public string MimeType { get; set; }
            /// <summary>
            /// Standard, padded base64 text of the attachment, set only when the download succeeds.
            /// </summary>
            public string Data { get; set; }
        }

        #endregion Classes
    }
}
