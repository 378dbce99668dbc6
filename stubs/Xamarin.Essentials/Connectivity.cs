// Stand-in for Xamarin.Essentials 0.8-preview Connectivity (the served 1.8.1 build needs a phone
// and has a two-argument event): the stand-in phone is on Wi-Fi with Internet access until the
// host or a test calls SetNetworkAccess.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The phone's network state and its change event.
    /// </summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static IEnumerable<ConnectionProfile> Profiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };

        public static event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>
        /// Changes the network access, as the phone losing or finding its network would, and
        /// raises ConnectivityChanged when it differs from the current one.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess networkAccess)
        {
            if (networkAccess == NetworkAccess)
                return;
            NetworkAccess = networkAccess;
            Console.Out.WriteLine("[connectivity] " + networkAccess);
            ConnectivityChanged?.Invoke(new ConnectivityChangedEventArgs(networkAccess, Profiles));
        }
    }

    public delegate void ConnectivityChangedEventHandler(ConnectivityChangedEventArgs e);

    /// <summary>
    /// The network state after a change.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess networkAccess, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = networkAccess;
            Profiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> Profiles { get; }
    }

    /// <summary>
    /// How far the phone's network reaches.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    /// <summary>
    /// A kind of network link.
    /// </summary>
    public enum ConnectionProfile
    {
        WiFi
    }
}
