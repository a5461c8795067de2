/*
 * Defines storage for Macro records, each with a name, an icon and a list of MacroItem entries.
 * Macros are added and updated under a user id and read back per user or across all users.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMacro
    {
        string Add(string userId, string name, string icon, List<MacroItem> items);
        string Update(string userId, string macroId, string name, string icon, List<MacroItem> items);
        /// <summary>
        /// Unlike Add and Update, this takes an int? macroCode instead of a macroId, plus an int
        /// eventJourne. Like them, it returns a string.
        /// </summary>
        string UpdateSpecialMacro(string userId, int? macroCode, int eventJourne);

        List<Macro> GetAll(string userId);
        /// <summary>
        /// This overload has no userId, so it is not limited to one user's macros.
        /// </summary>
        List<Macro> GetAll();
        Macro Get(string macroId);
        void Delete(string macroId);
        void UpdateGroup(string userId, int macroCode, string newGroupId);
    }
}
