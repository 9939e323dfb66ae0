// Stand-in for the Xam.Plugin.Connectivity package (Plugin.Connectivity), which no registry here serves.
// It answers from this machine's own network: NetworkInterface for IsConnected, a TCP connect for IsRemoteReachable.
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> implementation = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

        public static bool IsSupported => true;

        public static IConnectivity Current => implementation.Value;
    }

    class ConnectivityImplementation : IConnectivity
    {
        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public ConnectivityImplementation()
        {
            NetworkChange.NetworkAvailabilityChanged += (s, e) =>
            {
                var args = new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable };
                // Like the phone, the event is raised on the UI thread.
                try
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(this, args));
                }
                catch (InvalidOperationException)
                {
                    ConnectivityChanged?.Invoke(this, args);
                }
            };
        }

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// host may carry a scheme ("http://name"); the name is connected to on port within msTimeout.
        /// Any failure (bad name, bad port, refused, timeout) gives false.
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            try
            {
                var ten = host.Contains("://") ? new Uri(host).Host : host;
                using (var tcp = new TcpClient())
                {
                    var ketNoi = tcp.ConnectAsync(ten, port);
                    var xong = await Task.WhenAny(ketNoi, Task.Delay(msTimeout));
                    return xong == ketNoi && !ketNoi.IsFaulted && tcp.Connected;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
