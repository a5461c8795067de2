/*
 * Resolves Company records from one cached list of all companies, stored under key core "all" and
 * loaded from CompanyProxy on a miss. Lookups by id, label and domain parts filter that list in
 * memory and, when nothing fits, fall back to the company carrying the default label. Errors are
 * logged and turned into an empty list or that fallback, so Get and GetByDomainInfo return null
 * only when the default label is missing too.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Proxies.General;
using MongoDB.Bson;
using Rsft.Net.DomainParser.Core.Entities.Service;

namespace _torveRen.Data.Caching
{
    public static class CompanyCache
    {
        private const string DefaultLabel = "norvelix";

        /// <summary>
        /// An empty cached list counts as a miss and an empty proxy result is never cached, so with
        /// no companies every call reaches CompanyProxy. A non-empty list is cached with PutAsync's
        /// 7-day default.
        /// </summary>
        public static async Task<IList<Company>> GetCompanies()
        {
            try
            {
                var companies = await CacheBase<List<Company>>.GetAsync(EnumCacheType.companies, "all");

                if (companies != null && companies.Any())
                    return companies;

                companies = new CompanyProxy().GetAll();

                if (companies != null && companies.Any())
                {
                    await CacheBase<List<Company>>.PutAsync(EnumCacheType.companies, "all", companies);
                }

                return companies ?? new List<Company>();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro Redis ao acessar empresas: " + ex.Message);
                Console.WriteLine("Stack: " + ex.StackTrace);

                return new List<Company>();
            }
        }

        public static async Task RemoveCompaniesCache()
        {
            try
            {
                await CacheBase<List<Company>>.RemoveAsync(EnumCacheType.companies, "all");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro ao remover cache de empresas: " + ex.Message);
            }
        }

        /// <summary>
        /// Blank ids, ids that are not valid ObjectIds, unknown ids and errors all resolve to the
        /// default-label company.
        /// </summary>
        public static async Task<Company?> Get(string companyId)
        {
            if (string.IsNullOrWhiteSpace(companyId))
                return await GetByLabel(DefaultLabel);

            if (!ObjectId.TryParse(companyId, out ObjectId objectId))
            {
                return await GetByLabel(DefaultLabel);
            }

            try
            {
                var companies = await GetCompanies();
                var company = companies.FirstOrDefault(x => x.Id == objectId);

                if (company == null)
                {
                    company = await GetByLabel(DefaultLabel);
                }

                return company;
            }
            catch (Exception e)
            {
                Console.WriteLine($"Erro ao buscar empresa por ID {companyId}: {e.Message}");
                return await GetByLabel(DefaultLabel);
            }
        }

        /// <summary>
        /// Both labels are trimmed and compared ignoring case; null comes back when no company
        /// carries the label.
        /// </summary>
        public static async Task<Company?> GetByLabel(string label)
        {
            if (string.IsNullOrWhiteSpace(label))
                label = DefaultLabel;

            try
            {
                var companies = await GetCompanies();

                return companies.FirstOrDefault(x =>
                    string.Equals(x.Label?.Trim(), label.Trim(), StringComparison.OrdinalIgnoreCase)
                );
            }
            catch (Exception e)
            {
                Console.WriteLine($"Erro ao buscar empresa por label {label}: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Example: Subdomain "shop", Sld "host", Tld "com" gives uri "shop.host.com". If the
        /// company whose Host is "host" has the default label, a company labelled "shop" wins and
        /// the host company is the fallback. Otherwise the host match is dropped: a company
        /// labelled "shop" is tried, then one whose Uri is "shop.host.com", then the default label.
        /// </summary>
        public static async Task<Company?> GetByDomainInfo(DomainInfo domainInfo)
        {
            if (domainInfo is null)
                return await GetByLabel(DefaultLabel);

            try
            {
                var companies = await GetCompanies();

                var host = domainInfo.Sld?.Trim().ToLowerInvariant();
                var subdomain = domainInfo.Subdomain?.Trim().ToLowerInvariant();
                var tld = domainInfo.Tld?.Trim().ToLowerInvariant();

                // The full uri is built only when all three parts are non-empty; otherwise it
                // stays empty and the Uri search below matches nothing.
                var uri = (!string.IsNullOrEmpty(subdomain) && !string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(tld))
                    ? $"{subdomain}.{host}.{tld}"
                    : string.Empty;

                // string.Equals treats two nulls as equal, so a missing Sld matches a company
                // whose Host is null.
                var byHost = companies.FirstOrDefault(x =>
                    string.Equals(x.Host?.Trim(), host, StringComparison.OrdinalIgnoreCase)
                );

                if (byHost?.Label == DefaultLabel && !string.IsNullOrEmpty(subdomain))
                {
                    var bySubdomainIfDefault = companies.FirstOrDefault(x =>
                        string.Equals(x.Label?.Trim(), subdomain, StringComparison.OrdinalIgnoreCase)
                    );

                    return bySubdomainIfDefault ?? byHost;
                }

                var byLabel = companies.FirstOrDefault(x =>
                    string.Equals(x.Label?.Trim(), subdomain, StringComparison.OrdinalIgnoreCase)
                );

                var result = byLabel;

                if (result is null)
                {
                    var byUri = companies.FirstOrDefault(x =>
                        !string.IsNullOrEmpty(uri) &&
                        string.Equals(x.Uri?.ToLowerInvariant(), uri, StringComparison.OrdinalIgnoreCase)
                    );

                    if (byUri is null)
                    {
                        byUri = await GetByLabel(DefaultLabel);
                    }

                    result = byUri;
                }

                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro ao buscar empresa por informações de domínio: " + e.Message);
                Console.WriteLine("Stack: " + e.StackTrace);
                // The fallback reloads the company list through GetByLabel, so a failure there is
                // caught again and yields null.
                return await GetByLabel(DefaultLabel);
            }
        }
    }
}
