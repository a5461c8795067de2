/*
 * Declares the contract for adding tyre brands by name and listing them.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ITyreBrand
    {
        TyreBrand Add(string name);
        List<TyreBrand> GetAll();
    }
}
