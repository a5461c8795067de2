/*
 * Maps each EnumTicketList entry to the ticket type and subject it is filed under, with ids as
 * strings and display names. The static constructor fills the table once, before first use, and
 * Get reads from it. Callers get back the shared TicketListData instance, so changing its
 * properties changes what later callers see.
 */
using System.Linq;
using System.Collections.Generic;

using _torveRen.Common;
using _torveRen.Common.Domain;

using MongoDB.Bson;

namespace _torveRen.Data.Proxies.General;

public static class TicketList
{
    private static Dictionary<EnumTicketList, TicketListData> list;
    static TicketList()
    {
		list=new(){
			{ EnumTicketList.FATURA_CANCELADA, new TicketListData()
				{
					TypeId = "5d264838281db2fabeda3208",
					TypeName = "Fatura",
					SubjectId = "5d26487d281db2fabeda939f",
					SubjectName = "Cancelada"
				}
			},
			{ EnumTicketList.PAGAMENTO_PENDENTE, new TicketListData()
				{
					TypeId = "4fca2a9f7443b81654ff3f63",
					TypeName = "Pagamentos",
					SubjectId = "52d2874f7443b81634f4d1fb",
					SubjectName = "Pendente"
				}
			},
			{ EnumTicketList.USUARIO_ATUALIZADO, new TicketListData()
				{
					TypeId = "5e8e27105bbfc140bbb0e0c7",
					TypeName = "Usuário",
					SubjectId = "5e8e27715bbfc140bbb0e0c8",
					SubjectName = "Atualizado"
				}
			},
		};
	}

	public static TicketListData Get(EnumTicketList type)
	{
		// First throws InvalidOperationException for any enum value the constructor did not add.
		return list.First(x => x.Key == type).Value;
	}
}

public class TicketListData
{
	public string TypeId { get; set; }
	public string TypeName { get; set; }
	public string SubjectId { get; set; }
	public string SubjectName { get; set; }
}
