using _torveRen.Common.Domain;
using _torveRen.Common.Log;
using Newtonsoft.Json;
using RestSharp;
using System.Net;

namespace _torveRen.Common.Gateway
{
    /// <summary>
    /// Kobana's bank-billet API: the accounts that billets are issued from.
    /// </summary>
    public class Kobana
    {
        private const string url = "https://api.kobana.com.br/v1";

        public List<KobanaBankBilletAccounts>? GetBankBilletAccounts()
        {
            try
            {
                var response = new RestClient(url).Execute(new RestRequest("bank_billet_accounts"));
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Logger.CaptureMessage("Status != Ok", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                    return null;
                }
                return JsonConvert.DeserializeObject<List<KobanaBankBilletAccounts>>(response.Content!);
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return null;
            }
        }
    }
}
