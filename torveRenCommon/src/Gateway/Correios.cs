/*
 * Looks up a street address for a postcode. GetAddress keeps only the digits of the postcode,
 * sends a GET to an HTTP lookup service, and copies the street, city, neighbourhood and state
 * fields of the JSON reply into a CorreiosAddress. A 404 reply, or a body that parses to null,
 * gives null instead of an address.
 */
using Newtonsoft.Json;
using _torveRen.Common.Text;

namespace _torveRen.Common.Gateway
{
    public class Correios
    {
        public static async Task<CorreiosAddress?> GetAddress(string postcode)
        {
            var endpoint = $"http://api.postmon.com.br/v1/cep/{postcode.OnlyNumbers()}";
            CorreiosAddress? address = null;
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(new Uri(endpoint));
                // Only NotFound is filtered out, so any other status goes on to have its body
                // parsed.
                if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                {
                    dynamic? json = JsonConvert.DeserializeObject<object>(await response.Content.ReadAsStringAsync());
                    if (json != null)
                        address = new CorreiosAddress
                        {
                            Street = json.logradouro,
                            City = json.cidade,
                            County = json.bairro,
                            State = json.estado,
                        };
                }
            }
            return address;
        }

        public class CorreiosAddress
        {
            public string Street { get; set; } = null!;
            public string County { get; set; } = null!;
            public string City { get; set; } = null!;
            public string State { get; set; } = null!;
        }
    }
}
