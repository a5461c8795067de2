/*
 * Pulls contact records from a REST CRM endpoint through RestSharp, page by page, and turns the
 * JSON into typed objects. The constructor keeps an API token, and GetAll sends it as a header on
 * each page request. GetAll filters by last update date and gathers pages of 100 into one list. It
 * returns null on any failure, so callers can tell a failure from an empty result. PloomesResponse
 * unwraps the 'value' array of each page, Contact holds one record, and City and State hold the
 * nested data pulled in by the $expand part of the query.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Log;
using Newtonsoft.Json;
using RestSharp;

namespace _torveRen.Common.Gateway
{
    public class Ploomes
	{
        /// <summary>
        /// Base address that GetAll joins directly to the resource path, so it has to keep its
        /// trailing slash.
        /// </summary>
        const string url = "https://api2.ploomes.com/";
        /// <summary>
        /// Key given by the caller; GetAll sends it unchanged as the User-key header of every page
        /// request.
        /// </summary>
        private readonly string token;

        public Ploomes(string token)
        {
            this.token = token;
        }

        /// <summary>
        /// Returns every contact whose LastUpdateDate is on or after the date part of startDate,
        /// because the yyyy-MM-dd format drops the time of day. Null means a request threw or got a
        /// non-OK status, and any pages already collected are thrown away. An empty list means the
        /// filter matched nothing.
        /// </summary>
        public List<Contact> GetAll(DateTime startDate)
        {
            try
            {
                List<Contact> contacts = new List<Contact>();
                // Page size. It is also the threshold for spotting the last page, and it stays in
                // step with $top because it is interpolated into the query.
                int take = 100;
                // Offset of the next page, advanced by take after each page is stored.
                int skip = 0;

                // Trace with 250 matching contacts: requests at skip 0, 100 and 200 return 100,
                // 100 and 50 items. The third page is short, so the loop stops with 250 contacts
                // after three requests. With exactly 200, the third request comes back empty and
                // the empty-page check ends the loop instead.
                do
                {
                    // A fresh client is built per page because the whole query, including $skip,
                    // is part of the base URL. $select limits the returned fields, so Contact
                    // properties outside that list are expected to stay null. $expand nests each
                    // contact's City, with its State, inside the record.
                    RestClientOptions options = new RestClientOptions($"{url}Contacts?$select=Id,Name,StreetAddress,City,LastUpdateDate,Latitude,Longitude&$expand=City($expand=State)&$filter=LastUpdateDate+ge+{startDate.ToString("yyyy-MM-dd")} &$top={take}&$skip={skip}");
                    RestClient request = new RestClient(options);
                    RestRequest restRequest = new RestRequest();
                    restRequest.AddHeader("User-key", token);
                    restRequest.Method = Method.Get;
                    // Execute is synchronous, and by default RestSharp reports transport errors
                    // through the response instead of throwing, so those failures reach the status
                    // check below.
                    RestResponse response = request.Execute(restRequest);

                    // Any status other than 200 aborts the whole fetch, not just this page.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        Logger.CaptureMessage("[Ploomes] Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                        return null;
                    }

                    // A body that deserializes to null, or has no value array, gives null here,
                    // which the next check treats as the end of the data.
                    List<Contact> contactsResult = JsonConvert.DeserializeObject<PloomesResponse>(response.Content)?.Contacts;

                    if (contactsResult == null || contactsResult.Count == 0)
                        break;

                    contacts.AddRange(contactsResult);
                    skip += take;

                    // A page smaller than take means no more rows remain, so no extra request is
                    // sent.
                    if (contactsResult.Count != take)
                        break;

                } while (true);

                return contacts;
            }
            catch (Exception ex)
            {
                // Catches deserialization errors and anything thrown while building or sending
                // requests, and logs them under the same application tag as the status failure.
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }

        static RestRequest defaultRequest = new RestRequest
        {
            Method = Method.Get,
            RequestFormat = DataFormat.Json
        };

        /// <summary>
        /// Envelope of one page: the contacts arrive in the JSON 'value' array, as in OData
        /// responses.
        /// </summary>
        public class PloomesResponse
        {
            [JsonProperty("value")]
            public List<Contact> Contacts;
        }

        /// <summary>
        /// One contact record. Every value-typed property is nullable, so absent or null JSON
        /// fields deserialize without error. This matters because GetAll selects only a few fields.
        /// </summary>
        public class Contact
        {
            /// <summary>
            /// Id is long, while most other ids on this type are int, so keep that width when
            /// mapping it elsewhere.
            /// </summary>
            [JsonProperty("Id")]
            public long? Id
            {
                get;
                set;
            }

            [JsonProperty("TypeId")]
            public int? TypeId
            {
                get;
                set;
            }

            [JsonProperty("Name")]
            public string Name
            {
                get;
                set;
            }

            [JsonProperty("LegalName")]
            public string LegalName
            {
                get;
                set;
            }

            [JsonProperty("Register")]
            public string Register
            {
                get;
                set;
            }

            [JsonProperty("CNPJ")]
            public string CNPJ
            {
                get;
                set;
            }

            [JsonProperty("CPF")]
            public string CPF
            {
                get;
                set;
            }

            [JsonProperty("StatusId")]
            public int? StatusId
            {
                get;
                set;
            }

            [JsonProperty("CompanyId")]
            public int? CompanyId
            {
                get;
                set;
            }

            [JsonProperty("RelationshipId")]
            public int? RelationshipId
            {
                get;
                set;
            }

            [JsonProperty("LineOfBusinessId")]
            public int? LineOfBusinessId
            {
                get;
                set;
            }

            [JsonProperty("OriginId")]
            public int? OriginId
            {
                get;
                set;
            }

            [JsonProperty("NumberOfEmployeesId")]
            public int? NumberOfEmployeesId
            {
                get;
                set;
            }

            [JsonProperty("ClassId")]
            public int? ClassId
            {
                get;
                set;
            }

            [JsonProperty("OwnerId")]
            public int? OwnerId
            {
                get;
                set;
            }

            [JsonProperty("Birthday")]
            public DateTime? Birthday
            {
                get;
                set;
            }

            [JsonProperty("NextAnniversary")]
            public DateTime? NextAnniversary
            {
                get;
                set;
            }

            [JsonProperty("PreviousAnniversary")]
            public DateTime? PreviousAnniversary
            {
                get;
                set;
            }

            [JsonProperty("Note")]
            public string Note
            {
                get;
                set;
            }

            [JsonProperty("Email")]
            public string Email
            {
                get;
                set;
            }

            [JsonProperty("Website")]
            public string Website
            {
                get;
                set;
            }

            [JsonProperty("RoleId")]
            public int? RoleId
            {
                get;
                set;
            }

            [JsonProperty("DepartmentId")]
            public int? DepartmentId
            {
                get;
                set;
            }

            [JsonProperty("Skype")]
            public string Skype
            {
                get;
                set;
            }

            [JsonProperty("Facebook")]
            public string Facebook
            {
                get;
                set;
            }

            /// <summary>
            /// StreetAddress is one of the selected fields; the number, second line, neighborhood
            /// and zip fields that follow are not requested by GetAll.
            /// </summary>
            [JsonProperty("StreetAddress")]
            public string StreetAddress
            {
                get;
                set;
            }

            [JsonProperty("StreetAddressNumber")]
            public string StreetAddressNumber
            {
                get;
                set;
            }

            [JsonProperty("StreetAddressLine2")]
            public string StreetAddressLine2
            {
                get;
                set;
            }

            [JsonProperty("Neighborhood")]
            public string Neighborhood
            {
                get;
                set;
            }

            [JsonProperty("ZipCode")]
            public string ZipCode
            {
                get;
                set;
            }

            [JsonProperty("ForeignZipCode")]
            public string ForeignZipCode
            {
                get;
                set;
            }

            /// <summary>
            /// CityId and StateId are not in GetAll's $select list; the city and state arrive
            /// through the nested City object instead.
            /// </summary>
            [JsonProperty("CityId")]
            public int? CityId
            {
                get;
                set;
            }

            [JsonProperty("StateId")]
            public int? StateId
            {
                get;
                set;
            }

            [JsonProperty("CountryId")]
            public int? CountryId
            {
                get;
                set;
            }

            [JsonProperty("CurrencyId")]
            public int? CurrencyId
            {
                get;
                set;
            }

            [JsonProperty("EmailMarketing")]
            public string EmailMarketing
            {
                get;
                set;
            }

            [JsonProperty("CNAECode")]
            public string CNAECode
            {
                get;
                set;
            }

            [JsonProperty("CNAEName")]
            public string CNAEName
            {
                get;
                set;
            }

            [JsonProperty("CNAESecondary")]
            public string CNAESecondary
            {
                get;
                set;
            }

            /// <summary>
            /// Latitude and Longitude are doubles here, while City holds its coordinates as
            /// strings, so convert before comparing the two.
            /// </summary>
            [JsonProperty("Latitude")]
            public double? Latitude
            {
                get;
                set;
            }

            [JsonProperty("Longitude")]
            public double? Longitude
            {
                get;
                set;
            }

            [JsonProperty("ImportId")]
            public int? ImportId
            {
                get;
                set;
            }

            [JsonProperty("CreateImportationId")]
            public int? CreateImportationId
            {
                get;
                set;
            }

            [JsonProperty("UpdateImportationId")]
            public int? UpdateImportationId
            {
                get;
                set;
            }

            [JsonProperty("FirstTaskId")]
            public int? FirstTaskId
            {
                get;
                set;
            }

            [JsonProperty("FirstTaskDate")]
            public DateTime? FirstTaskDate
            {
                get;
                set;
            }

            [JsonProperty("LastInteractionRecordId")]
            public int? LastInteractionRecordId
            {
                get;
                set;
            }

            [JsonProperty("LastDealId")]
            public int? LastDealId
            {
                get;
                set;
            }

            [JsonProperty("LastOrderId")]
            public int? LastOrderId
            {
                get;
                set;
            }

            [JsonProperty("TasksOrdination")]
            public int? TasksOrdination
            {
                get;
                set;
            }

            [JsonProperty("LeadId")]
            public int? LeadId
            {
                get;
                set;
            }

            [JsonProperty("Editable")]
            public bool? Editable
            {
                get;
                set;
            }

            [JsonProperty("Deletable")]
            public bool? Deletable
            {
                get;
                set;
            }

            [JsonProperty("CreatorId")]
            public int? CreatorId
            {
                get;
                set;
            }

            [JsonProperty("UpdaterId")]
            public int? UpdaterId
            {
                get;
                set;
            }

            [JsonProperty("CreateDate")]
            public DateTime? CreateDate
            {
                get;
                set;
            }

            /// <summary>
            /// The field GetAll filters on: each returned contact has this on or after the
            /// requested start date.
            /// </summary>
            [JsonProperty("LastUpdateDate")]
            public DateTime? LastUpdateDate
            {
                get;
                set;
            }

            [JsonProperty("Key")]
            public string Key
            {
                get;
                set;
            }

            [JsonProperty("LastDocumentId")]
            public int? LastDocumentId
            {
                get;
                set;
            }

            [JsonProperty("AvatarUrl")]
            public string AvatarUrl
            {
                get;
                set;
            }

            [JsonProperty("LastCompanyId")]
            public int? LastCompanyId
            {
                get;
                set;
            }

            [JsonProperty("IdentityDocument")]
            public string IdentityDocument
            {
                get;
                set;
            }

            [JsonProperty("HasScheduledTasks")]
            public bool? HasScheduledTasks
            {
                get;
                set;
            }

            [JsonProperty("ImportationIdCreate")]
            public int? ImportationIdCreate
            {
                get;
                set;
            }

            [JsonProperty("ImportationIdUpdate")]
            public int? ImportationIdUpdate
            {
                get;
                set;
            }

            [JsonProperty("PublicFormIdCreate")]
            public int? PublicFormIdCreate
            {
                get;
                set;
            }

            [JsonProperty("PublicFormIdUpdate")]
            public int? PublicFormIdUpdate
            {
                get;
                set;
            }

            /// <summary>
            /// Filled by the $expand=City clause; stays null if the response carries no city for
            /// the contact.
            /// </summary>
            [JsonProperty("City")]
            public City City
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Nested city record; its State property is filled by the inner $expand=State.
        /// </summary>
        public class City
        {
            [JsonProperty("Id")]
            public int? Id { get; set; }

            [JsonProperty("Name")]
            public string Name { get; set; }

            [JsonProperty("CountryId")]
            public int? CountryId { get; set; }

            [JsonProperty("StateId")]
            public int? StateId { get; set; }

            /// <summary>
            /// IBGECode is long, unlike the int ids around it.
            /// </summary>
            [JsonProperty("IBGECode")]
            public long? IBGECode { get; set; }

            [JsonProperty("LastUpdateDate")]
            public DateTime? LastUpdateDate { get; set; }

            [JsonProperty("Editable")]
            public bool? Editable { get; set; }

            /// <summary>
            /// City coordinates are typed as strings, unlike the double coordinates on Contact.
            /// </summary>
            [JsonProperty("Latitude")]
            public string Latitude { get; set; }

            [JsonProperty("Longitude")]
            public string Longitude { get; set; }

            [JsonProperty("State")]
            public State State { get; set; }
        }

        /// <summary>
        /// State nested inside City, holding its id, abbreviation, name and country id.
        /// </summary>
        public class State
        {
            [JsonProperty("Id")]
            public int? Id
            {
                get;
                set;
            }

            /// <summary>
            /// The JSON 'Short' field is exposed as Uf, so code reading the abbreviation uses Uf,
            /// while serialized output still uses 'Short'.
            /// </summary>
            [JsonProperty("Short")]
            public string Uf
            {
                get;
                set;
            }

            [JsonProperty("Name")]
            public string Name
            {
                get;
                set;
            }

            [JsonProperty("CountryId")]
            public int? CountryId
            {
                get;
                set;
            }
        }
    }
}
