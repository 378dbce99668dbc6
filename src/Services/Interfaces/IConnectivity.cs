/*
 * Reports whether the device is connected, its network access level and its connection profiles,
 * and raises an event when connectivity changes.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IConnectivity
    {
        bool IsConnected { get; }

        NetworkAccess NetworkAccess { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;

        IEnumerable<ConnectionProfile> Profiles { get; }
    }
}
