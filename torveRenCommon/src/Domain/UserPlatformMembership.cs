/*
 * Models a user's platform membership as MongoDB documents: the registration data the user
 * entered, an optional contract with an append-only acceptance history, and separate attachment
 * documents for contract files and machine data sharing choices. UserPlatformMembership embeds
 * UserPlatformMembershipInfo as its required input and UserPlatformMembershipContract, whose
 * History list grows through AddHistory and whose last entry is read as the current state. Every
 * class ignores extra document elements, so stored documents with fields not mapped here still
 * load.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static _torveRen.Common.Domain.UserPlatformMembershipAttachment;

namespace _torveRen.Common.Domain
{
    [BsonIgnoreExtraElements]
    public class UserPlatformMembership
    {
        [BsonId]
        public ObjectId Id { get; set; }
        public ObjectId UserId { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }
        [BsonRequired]
        public UserPlatformMembershipInfo Input { get; set; }
        [BsonIgnoreIfNull]
        public UserPlatformMembershipContract Contract { get; set; }

        [BsonIgnore]
        public string StoragePath => Contract?.StoragePath;
        /// <summary>
        /// Exposes Id as its hex string, and the setter goes through ObjectId.Parse, which throws
        /// on text that is not a valid ObjectId.
        /// </summary>
        [BsonIgnore]
        public string IdAsStr
        {
            get => Id.ToString();
            set => Id = ObjectId.Parse(value);
        }
    }

    [BsonIgnoreExtraElements]
    public class UserPlatformMembershipAttachment
    {
        public enum EType { CONTRACT, MACHINE_DATA_SHARE_ENABLED, MACHINE_DATA_SHARE_DISABLED }

        [BsonId]
        public ObjectId Id { get; set; }
        public ObjectId UserId { get; set; } 
        public Nullable<ObjectId> DeviceId { get; set; }
        public EType Type { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }
        /// <summary>
        /// [JsonRequired] only affects Newtonsoft.Json deserialization, which throws when Name,
        /// MimeType or Content is absent; BSON reads do not check it.
        /// </summary>
        [JsonRequired]
        public string Name { get; set; }
        [JsonRequired]
        public string MimeType { get; set; }
        [JsonRequired]
        public byte[] Content { get; set; }
        /// <summary>
        /// Nullable&lt;ObjectId&gt;.ToString returns an empty string when DeviceId has no value.
        /// </summary>
        public string DeviceIdAsStr => DeviceId.ToString();
        /// <summary>
        /// True for CONTRACT and MACHINE_DATA_SHARE_ENABLED; only MACHINE_DATA_SHARE_DISABLED
        /// yields false.
        /// </summary>
        public bool IsEnabled => Type != EType.MACHINE_DATA_SHARE_DISABLED;
        /// <summary>
        /// Not persisted, so it is null after a read until code sets it.
        /// </summary>
        [BsonIgnore]
        public string Display { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class UserPlatformMembershipInfo
    {
        public string FullName { get; set; }
        public string Nationality { get; set; }
        public string CivilState { get; set; }
        public string Rg { get; set; }
        public string RgExpedidor { get; set; }
        public string Cpf { get; set; }
        public string StateInscription { get; set; }
        public string Phone { get; set; }
        public string Cellphone { get; set; }
        public string Email { get; set; }
        public string AddressPostcode { get; set; }
        public string AddressState { get; set; }
        public string AddressCity { get; set; }
        public string AddressStreet { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public string AddressNeighborhood { get; set; }
        public string Resale { get; set; }
        public bool? ShareDeviceData { get; set; }

        /// <summary>
        /// Null parts become empty text: street "Rua A", number "10", neighborhood "Centro", city
        /// "Campinas" and state "SP" give "Rua A 10, Centro - Campinas, SP".
        /// </summary>
        public string FullAddressDisplay => $"{AddressStreet} {AddressNumber}, {AddressNeighborhood} - {AddressCity}, {AddressState}";

        /// <summary>
        /// Lazily yields eleven label/value pairs with Portuguese labels in a fixed order, and
        /// values may be null. The address appears once as FullAddressDisplay, and Nationality,
        /// RgExpedidor and ShareDeviceData are not included.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetProperties()
        {
            yield return new KeyValuePair<string, string>("Nome", FullName);
            yield return new KeyValuePair<string, string>("Email", Email);
            yield return new KeyValuePair<string, string>("CPF", Cpf);
            yield return new KeyValuePair<string, string>("Inscrição Estadual", StateInscription);
            yield return new KeyValuePair<string, string>("RG", Rg);
            yield return new KeyValuePair<string, string>("Estado Civil", CivilState);
            yield return new KeyValuePair<string, string>("Telefone Fixo", Phone);
            yield return new KeyValuePair<string, string>("Telefone Celular", Cellphone);
            yield return new KeyValuePair<string, string>("Endereço", FullAddressDisplay);
            yield return new KeyValuePair<string, string>("CEP", AddressPostcode);
            yield return new KeyValuePair<string, string>("Revenda", Resale);
        }
    }

    [BsonIgnoreExtraElements]
    public class UserPlatformMembershipContract
    {
        [BsonIgnoreIfNull]
        public string StoragePath { get; set; }

        /// <summary>
        /// Starts as an empty list so AddHistory can append on a new contract, and the attribute
        /// drops the element only when the list is null.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<UserPlatformMembershipContractHistoryItem> History { get; set; } = new();

        /// <summary>
        /// The most recent entry is the last one appended, and this is null when History is null or
        /// empty.
        /// </summary>
        [BsonIgnore]
        public UserPlatformMembershipContractHistoryItem Current => History?.LastOrDefault();

        public void AddHistory(
            IEnumerable<string> actions,
            string language,
            bool isAccepted,
            string version,
            Nullable<ObjectId> actorUserId = null,
            string ipAddress = null)
        {
            // Recreates the list when it was set to null, so Add never runs on a null list.
            if (History == null) History = new();

            // Actions are deduplicated with ordinal, case-sensitive comparison that keeps
            // first-seen order, so ["sign", "Sign", "sign"] stores ["sign", "Sign"]. A blank or
            // null language falls back to "pt-BR", and the time comes from the clock at the call.
            History.Add(new UserPlatformMembershipContractHistoryItem
            {
                Actions = actions.Distinct(StringComparer.Ordinal).ToList(),
                IsAccepted = isAccepted,
                Language = string.IsNullOrWhiteSpace(language) ? "pt-BR" : language,
                Version = version,
                WhenUtc = DateTime.UtcNow,
                ActorUserId = actorUserId,
                IpAddress = ipAddress
            });
        }
    }

    [BsonIgnoreExtraElements]
    public class UserPlatformMembershipContractHistoryItem
    {
        public List<string> Actions { get; set; } = new();
        public bool IsAccepted { get; set; }
        [BsonIgnoreIfNull]
        public string Version { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }
        /// <summary>
        /// Defaults to "pt-BR", the same fallback that AddHistory applies.
        /// </summary>
        public string Language { get; set; } = "pt-BR";
        [BsonIgnoreIfNull]
        public Nullable<ObjectId> ActorUserId { get; set; }
        [BsonIgnoreIfNull]
        public string IpAddress { get; set; }

    }
}
