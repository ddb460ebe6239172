// Stands in for the phone's device services: Microsoft.Phone.Net.NetworkInformation, Microsoft.Phone.Tasks,
// Windows.Phone.Devices.Power.Battery and the Xna MediaLibrary share tokens (all driven by WindowsPhone.Device).
using System;
using System.Net;
using System.Windows.Controls;
using Microsoft.Phone.Net.NetworkInformation;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None = 0, Unknown = 1, Ethernet = 6, Wireless80211 = 71, MobileBroadbandGsm = 145, MobileBroadbandCdma = 146
    }

    public enum NetworkNotificationType { InterfaceConnected, InterfaceDisconnected, CharacteristicUpdate }

    [Flags]
    public enum NetworkCharacteristics { None = 0, Roaming = 1 }

    public enum NetworkSelectionCharacteristics { Cellular = 1, NonCellular = 2 }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType => WindowsPhone.Device.NetworkType;
    }

    public sealed class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(NetworkInterfaceType type, bool roaming)
        {
            InterfaceType = type;
            Characteristics = roaming ? NetworkCharacteristics.Roaming : NetworkCharacteristics.None;
            InterfaceName = type.ToString();
        }

        public NetworkInterfaceType InterfaceType { get; }
        public NetworkCharacteristics Characteristics { get; }
        public string InterfaceName { get; }
    }

    public sealed class NetworkNotificationEventArgs : EventArgs
    {
        internal NetworkNotificationEventArgs(NetworkNotificationType type, NetworkInterfaceInfo info) { NotificationType = type; NetworkInterface = info; }
        public NetworkNotificationType NotificationType { get; }
        public NetworkInterfaceInfo NetworkInterface { get; }
    }

    public static class DeviceNetworkInformation
    {
        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        internal static void Reset() => NetworkAvailabilityChanged = null;

        internal static void Raise(NetworkNotificationType type, NetworkInterfaceType interfaceType, bool roaming)
            => NetworkAvailabilityChanged?.Invoke(null, new NetworkNotificationEventArgs(type, new NetworkInterfaceInfo(interfaceType, roaming)));
    }

    public class NetworkException : WebException
    {
        public NetworkException(string message) : base(message) { }
    }

    public static class WebRequestExtensions
    {
        // The preference is kept; the host's single network carries every request.
        public static void SetNetworkPreference(this WebRequest request, NetworkSelectionCharacteristics preference)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public abstract class LauncherTask
    {
        // The host records the task instead of opening another app.
        public void Show()
        {
            lock (WindowsPhone.Device.LaunchedTasks) WindowsPhone.Device.LaunchedTasks.Add(this);
        }
    }

    public sealed class MediaPlayerLauncher : LauncherTask
    {
        public Uri Media { get; set; }
    }

    public sealed class EmailComposeTask : LauncherTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public sealed class MarketplaceReviewTask : LauncherTask { }
}

namespace Windows.Phone.Devices.Power
{
    public sealed class Battery
    {
        static readonly Battery battery = new Battery();
        public static Battery GetDefault() => battery;
        public int RemainingChargePercent => WindowsPhone.Device.BatteryPercent;
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class MediaLibraryExtensions
    {
        // The file the Photos hub shared under the token (null when the token is unknown).
        public static string GetPathFromToken(this MediaLibrary library, string token)
        {
            lock (WindowsPhone.Device.ShareTokens) return token != null && WindowsPhone.Device.ShareTokens.TryGetValue(token, out string path) ? path : null;
        }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// Empty here, while the real class exposes device and memory information.
    /// </summary>
    public static class DeviceStatus { }
}
