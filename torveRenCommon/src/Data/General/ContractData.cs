/*
 * Bundles the parts of a service contract: its type, a list of products, a plan and a vehicle. The
 * type is a set of independent flags, which ContractType.Name resolves to a single Portuguese
 * label. The vehicle builds its own display name from its brand/model and plate.
 */
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.General
{
    public class ContractData
    {
        public ContractType Type { get; set; }
        public List<ContractProduct> Product { get; set; }
        public ContractPlan Plan { get; set; }
        public ContractVehicle Vehicle { get; set; }
    }

    public class ContractType
    {
        public bool IsInstallation { get; set; }
        public bool IsUninstall { get; set; }
        public bool IsReinstall { get; set; }
        public bool IsMaintenance { get; set; }

        public string Name
        {
            get
            {
                // Flags are checked in a fixed priority: installation, maintenance, reinstall,
                // then uninstall. If several flags are set, the first match wins, e.g.
                // IsInstallation and IsUninstall both true gives "Instalação".
                if (IsInstallation)
                    return $"Instalação";
                if (IsMaintenance)
                    return $"Manutenção";
                if (IsReinstall)
                    return $"Reinstalação";
                if (IsUninstall)
                    return $"Desinstalação";
                // When no flag is set there is no label, so reading Name throws.
                throw new Exception($"Contract type not found");
            }
        }
    }

    public class ContractProduct
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class ContractPlan
    {
        /// <summary>
        /// Product and service values are held as strings, so any arithmetic on them needs parsing
        /// first.
        /// </summary>
        public string ProductValue { get; set; }
        public string ServiceValue { get; set; }
        public int ContractTime { get; set; }
    }

    public class ContractVehicle
    {
        public string Plate { get; set; }
        public string Renavam { get; set; }
        public string Fuel { get; set; }
        public string Year { get; set; }
        public string BrandModel { get; set; }
        public string Color { get; set; }

        public string NameFormatted
        {
            get
            {
                // An empty plate gives an empty name; otherwise the result reads like "BrandModel
                // - (PLATE)".
                if (Plate.Length == 0)
                    return string.Empty;
                return $"{BrandModel} - ({Plate})";
            }
        }
    }
}
