using _torveRen.Common.Domain;
using MongoDB.Bson;

namespace _torveRen.Data.Helpers
{
    /// <summary>
    /// Interpreta o conjunto de politicas de acesso de um operador.
    ///
    /// Com o usuario definindo "Todos os equipamentos", o helper entende que o usuario possui a permissao maxima de acesso aos equipamentos
    /// Quando o operador esta em uma configuracao diferente de "Todos os equipamentos", significa que uma restrição de acesso está sendo aplicada o que o usuario só pode visualizar alguns equipamentos
    /// Caso o usuario não estiver vinculado a nenhum "Grupo de Operadores", entao a restrição de acesso é por "Grupo de Equipamentos"
    /// Caso estiver em um "Grupo de Operadores", entao é aplicado a restrição de acesso por "Grupo de Equipamentos" que está vinculado ao grupo de Operador
    /// 
    /// Importante:
    /// Caso o usuario esteja em mais de um grupo de operadores, é utilizado o primeiro grupo encontrado, mais detalhes verificar o metodo FindInheritedGroup
    /// 
    /// </summary>
    public sealed class UserMachineAccessPolicyHelper
    {
        /// <summary>
        /// Permite o acesso a todos os equipamentos do cliente.
        /// </summary>
        public bool HasAllDevices { get; private set; }

        /// <summary>
        /// Restringe o acesso aos equipamentos contidos nos grupos de equipamentos resolvidos.
        /// </summary>
        public bool IsDeviceGroupSelection { get; private set; }

        /// <summary>
        ///  Contém os Ids dos grupos de equipamentos atualmente selecionados.
        /// </summary>
        public List<string> DeviceGroupIds { get; private set; } = new List<string>();

        /// <summary>
        /// Armazena o Grupo de Operadores do qual o usuario herda a configuração de acesso.
        /// </summary>
        public UserGroup InheritedGroup { get; private set; }

        // Interpreta as flags isoladas do usuario em um estado único de acesso.
        public static UserMachineAccessPolicyHelper Resolve(
            User user,
            string ownerId,
            IEnumerable<UserGroup> groups)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // When all devices are enabled on the user, no operator group is looked up, so
            // InheritedGroup stays null.
            var inheritedGroup = user.IsAllDevicesEnabled
                ? null
                : FindInheritedGroup(user, ownerId, groups);

            // The literal "ALL_DEVICES" in an inherited group grants full access just like the
            // user's own flag.
            var policy = new UserMachineAccessPolicyHelper
            {
                InheritedGroup = inheritedGroup,
                HasAllDevices = user.IsAllDevicesEnabled || inheritedGroup?.DeviceGroups?.Contains("ALL_DEVICES") == true
            };

            // An inherited group forces group selection even when the user's own selection mode is
            // off, and full access always overrides selection.
            policy.IsDeviceGroupSelection = !policy.HasAllDevices
                && (inheritedGroup != null || user.IsGroupSelectionModeActive);

            if (policy.IsDeviceGroupSelection)
            {
                // The inherited group's list takes precedence over the user's own selection. Ids
                // that are not valid ObjectIds (such as "ALL_DEVICES") are dropped, and duplicates
                // differing only in case collapse into one, keeping the first.
                policy.DeviceGroupIds = ((inheritedGroup != null ? inheritedGroup.DeviceGroups : user.SelectedGroupIds) ?? new List<string>())
                    .Where(id => ObjectId.TryParse(id, out _))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            return policy;
        }

        /// <summary>
        /// Localiza o primeiro grupo de operadores do cliente que inclui o usuario informado.
        /// O id do usuario é validado contra a lista `Users` do grupo.
        /// Usar o Id_User que é o Id do Criador pode trazer outros usuarios que não foram
        /// vinculados na lista caso teria mais de um grupo por usuario criador
        /// </summary>
        public static UserGroup FindInheritedGroup(
            User user,
            string ownerId,
            IEnumerable<UserGroup> groups)
        {
            // Only the first matching group counts, so with several matches the enumeration order
            // of groups decides. A null groups sequence yields null.
            return (groups ?? Enumerable.Empty<UserGroup>())
                // Filtra o id do usuario pertencente ao mesmo.
                .FirstOrDefault(group => group != null
                    && string.Equals(group.Id_User.ToString(), ownerId, StringComparison.OrdinalIgnoreCase)
                    && group.Users != null
                    && group.Users.Contains(user.ID_String));
        }
    }
}
