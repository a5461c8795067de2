/*
 * Inserts lists of status info per EnumStatusType. GetLast's nullable return lets it report no
 * entry for a type.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.General;

public interface IStatus
{
    void Insert(EnumStatusType type, List<StatusInfo> list);
    Status? GetLast(EnumStatusType type);
}
