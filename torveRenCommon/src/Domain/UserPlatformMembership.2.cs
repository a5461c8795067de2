/*
 * Models a user's platform membership. UserPlatformMembership stores one submitted
 * UserPlatformMembershipInfo form with a UTC timestamp. UserPlatformMembershipAttachment stores a
 * named file, as raw bytes with a MIME type, for a user and optionally a device, classified by
 * EType. UserPlatformMembershipInfo holds the personal and address fields and can present a subset
 * of them as labelled pairs for display.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Domain
{
    public class UserPlatformMembership
    {
        [BsonId]
        public ObjectId Id { get; set; }
        public ObjectId UserId { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }

        [BsonRequired()]
        public UserPlatformMembershipInfo Input { get; set; }

        [BsonIgnore]
        public string IdAsStr
        {
            get { return Id.ToString(); }
            // ObjectId.Parse throws when the string is not a valid 24-hex-digit ObjectId, so
            // assigning unchecked input here can fail.
            set { Id = ObjectId.Parse(value); }
        }
    }

    public class UserPlatformMembershipAttachment
    {
        [BsonId]
        public ObjectId Id { get; set; }

        public ObjectId UserId { get; set; }
        public ObjectId? DeviceId { get; set; }

        public EType Type { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime WhenUtc { get; set; }

        [JsonRequired()]
        public string Name { get; set; }

        [JsonRequired()]
        public string MimeType { get; set; }

        [JsonRequired()]
        public byte[] Content { get; set; }

        public string DeviceIdAsStr
        {
            // When DeviceId has no value, the nullable ToString yields an empty string instead of
            // throwing.
            get => DeviceId.ToString();
        }

        public bool IsEnabled
        {
            // Only MACHINE_DATA_SHARE_DISABLED counts as disabled, so CONTRACT and
            // MACHINE_DATA_SHARE_ENABLED both return true.
            get => Type != EType.MACHINE_DATA_SHARE_DISABLED;
        }

        [BsonIgnore]
        public string Display { get; set; } = null;

        /// <summary>
        /// Members take implicit values 0, 1 and 2 in declaration order. If these are stored as
        /// numbers, inserting or reordering members changes what existing records mean.
        /// </summary>
        public enum EType
        {
            CONTRACT,
            MACHINE_DATA_SHARE_ENABLED,
            MACHINE_DATA_SHARE_DISABLED,
        }
    }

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

        public string FullAddressDisplay
        {
            // Empty parts leave their separators behind. With only AddressCity "X" set, the result
            // is " , - X, ". Postcode and complement are not included.
            get => $@"{AddressStreet} {AddressNumber}, {AddressNeighborhood} - {AddressCity}, {AddressState}";
        }

        /// <summary>
        /// Lazily yields 11 label/value pairs in a fixed order, with Portuguese labels. Null fields
        /// pass through as null values. The address comes from FullAddressDisplay, and Nationality,
        /// RgExpedidor, AddressComplement and ShareDeviceData are not listed.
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
}
