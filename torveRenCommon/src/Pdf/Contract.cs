// The contract term's PDF that Data's e-mail Sender attaches when a client accepts a term
// (Sender.SendNewTermAccepted); no file held it. Written from that caller: the parties and the
// term on the company's letterhead, through Basic.Create.
using System.Collections.Generic;
using System.IO;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Pdf
{
    public static class Contract
    {
        public static MemoryStream TermV3(Company company, Domain.Contract contract, ContractTerm term, Branch branch, Domain.User client, UserAddress clientAddress)
        {
            var html = $"<p><b>Contrato {contract.NumberFormatted} ({contract.TypeFormatted}) - Termo {term.Number} ({term.TypeName})</b></p>"
                       + $"<p>Contratada: {company.SocialName} - {company.DocumentFormatted}<br>{branch?.NameFormatted}</p>"
                       + $"<p>Contratante: {client.Name} - {client.DocumentFormatted}<br>{clientAddress?.FullAddress}</p>"
                       + $"<p>{term.Observation}</p>";

            return Basic.Create(company, "Termo de contrato", new List<string> { html }, $"{contract.NumberFormatted}/{term.Number}");
        }
    }
}
