/*
 * Wraps the Xamarin.Essentials Connectivity API behind IConnectivity and re-raises its change
 * events through an instance event.
 */
using Renrador.Mobile.Core.Services.Interfaces;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    public class ConnectivityImpl : IConnectivity
    {
        public ConnectivityImpl()
        {
            // Subscribes to the platform event once per instance and forwards each change only
            // when a handler is attached.
            Connectivity.ConnectivityChanged += (e) => ConnectivityChanged?.Invoke(e);
        }

        public NetworkAccess NetworkAccess => Connectivity.NetworkAccess;

        /// <summary>
        /// True only for full Internet access. Any other NetworkAccess value reads as not
        /// connected.
        /// </summary>
        public bool IsConnected => NetworkAccess == NetworkAccess.Internet;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public IEnumerable<ConnectionProfile> Profiles => Connectivity.Profiles;
    }
}
