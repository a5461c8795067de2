/*
 * Models a bank billet account both as snake_case JSON and as a MongoDB document, with a nested
 * BankContract that in turn nests a BankEntity. JsonProperty sets only the JSON keys, so BSON
 * element names stay the C# property names. BsonRequired marks the account number, digits,
 * beneficiary identity and every part of the split beneficiary address as elements a stored
 * document must contain, while the descriptive and optional fields are left out of BSON when null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Common.NewtonsoftConverter;

namespace _torveRen.Common.Domain
{
    public class KobanaBankBilletAccounts
    {
        /// <summary>
        /// An int is never null and is always written; the required check matters only when
        /// reading.
        /// </summary>
        [BsonRequired]
        [JsonProperty("id")]
        public int Id { get; set; }
        [BsonRequired]
        [JsonProperty("agency_number")]
        public string AgencyNumber { get; set; }
        [BsonRequired]
        [JsonProperty("account_number")]
        public string AccountNumber { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("bank_contract_slug")]
        public string BankContractSlug { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("agency_digit")]
        public string AgencyDigit { get; set; }
        /// <summary>
        /// Required, unlike AgencyDigit above, so a stored account must carry an account digit
        /// element even when the agency digit is absent.
        /// </summary>
        [BsonRequired]
        [JsonProperty("account_digit")]
        public string AccountDigit { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("extra1")]
        public string Extra1 { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("extra1_digit")]
        public string Extra1Digit { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("extra2")]
        public string Extra2 { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("extra2_digit")]
        public string Extra2Digit { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("extra3")]
        public string Extra3 { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_name")]
        public string BeneficiaryName { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_cnpj_cpf")]
        public string BeneficiaryCnpjCpf { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_address_street")]
        public string BeneficiaryAddressStreet { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_address_street_number")]
        public string BeneficiaryAddressStreetNumber { get; set; }
        /// <summary>
        /// Required like the rest of the address, so documents need this element even when there is
        /// no complement.
        /// </summary>
        [BsonRequired]
        [JsonProperty("beneficiary_address_complement")]
        public string BeneficiaryAddressComplement { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_address_neighborhood")]
        public string BeneficiaryAddressNeighborhood { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_address_city")]
        public string BeneficiaryAddressCity { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_address_state")]
        public string BeneficiaryAddressState { get; set; }
        [BsonRequired]
        [JsonProperty("beneficiary_address_zipcode")]
        public string BeneficiaryAddressZipcode { get; set; }
        /// <summary>
        /// An optional single-string address held next to the required split fields; nothing here
        /// keeps the two consistent.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonProperty("beneficiary_address")]
        public string BeneficiaryAddress { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("name")]
        public string Name { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// Nested object: null leaves out the whole contract element, and each of its own fields is
        /// left out separately when null.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonProperty("bank_contract")]
        public BankContract BankContract { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("configuration")]
        public string Configuration { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("custom_name")]
        public string CustomName { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("kind")]
        public string Kind { get; set; }
        /// <summary>
        /// Nullable, so three states survive a round trip: true, false, and absent, which is not
        /// written to BSON.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonProperty("allow_expiration_on_weekends")]
        public bool? AllowExpirationOnWeekends { get; set; }
    }

    public class BankContract
    {
        [BsonIgnoreIfNull]
        [JsonProperty("bank")]
        public BankEntity Bank { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("slug")]
        public string Slug { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// The key spelling "sufix" is what binds this property; changing it would stop existing
        /// payloads from filling it.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonProperty("sufix")]
        public string Sufix { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("variation")]
        public string Variation { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("name")]
        public string Name { get; set; }
    }
    public class BankEntity
    {
        [BsonIgnoreIfNull]
        [JsonProperty("code")]
        public string Code { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("name")]
        public string Name { get; set; }
        [BsonIgnoreIfNull]
        [JsonProperty("number")]
        public string Number { get; set; }
    }
}
