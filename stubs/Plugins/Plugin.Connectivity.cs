// Stand-in for Plugin.Connectivity: the app is connected when the machine has a network interface
// up (System.Net.NetworkInformation), unless CrossConnectivity.Offline is set (by default from the
// environment variable SALESACADEMY_OFFLINE=1).
using System;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static bool Offline { get; set; } = Environment.GetEnvironmentVariable("SALESACADEMY_OFFLINE") == "1";

        public static Abstractions.IConnectivity Current { get; } = new NetworkConnectivity();

        class NetworkConnectivity : Abstractions.IConnectivity
        {
            public bool IsConnected => !Offline && NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
