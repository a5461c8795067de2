/*
 * Holds Mcc, Mnc, NetworkName and Country, set once by the constructor and exposed through
 * get-only properties, so an instance never changes.
 */
namespace _torveRen.Common.Network

{
    public class NetworkData
    {
        public NetworkData(int mcc, int mnc, string networkName, string country)
        {
            this.Mcc = mcc;
            this.Mnc = mnc;
            this.NetworkName = networkName;
            this.Country = country;
        }

        public int Mcc { get; }
        public int Mnc { get; }
        public string NetworkName { get; }
        public string Country { get; }
    }
}
