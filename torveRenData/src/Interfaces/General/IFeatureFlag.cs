/*
 * Declares lookup of a feature's flag value and insertion of a new feature and flag pair.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.General
{
    public interface IFeatureFlag
    {
        FeatureFlag Get(string feature);
        void Insert(string feature, string flag);
    }
}
