// Stand-in for the Rsft.Net.DomainParser package (not served here): the parsed host name that a
// caller hands to Caching/CompanyCache.GetByDomainInfo.
namespace Rsft.Net.DomainParser.Core.Entities.Service;

public class DomainInfo
{
    public string Subdomain { get; set; }
    public string Sld { get; set; }
    public string Tld { get; set; }
}
