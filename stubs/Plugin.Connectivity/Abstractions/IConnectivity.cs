// Stand-in for the Xam.Plugin.Connectivity package (Plugin.Connectivity.Abstractions), which no registry here serves.
using System;
using System.Threading.Tasks;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Declares fewer members than the package interface, which also has ConnectionTypes.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }

        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
