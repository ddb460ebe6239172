using Microsoft.Phone.Net.NetworkInformation;
using System;
using System.Net.NetworkInformation;

namespace GenericUploader.InterfaceDeclaration
{
    public interface IUploaderInterface
    {
        /// <summary>
        /// Implementers are expected to map the platform's network notifications onto the events
        /// below.
        /// </summary>
        void NetworkConnectionStatusEventHandler(object sender, NetworkNotificationEventArgs e);

        /// <summary>
        /// Indicates the current profile has detected a connection to the Internet
        /// </summary>
        event EventHandler NetworkStatusChangedWLANOrLANConnected;

        /// <summary>
        /// Indicates the current profile has detected a disconnection from the Internet
        /// </summary>
        event EventHandler NetworkStatusChangedWLANOrLANDisconnected;

        /// <summary>
        /// Indicates cellular roaming has started 
        /// </summary>
        event EventHandler NetworkStatusChangedRoamingStarted;

        /// <summary>
        /// Indicates cellular roaming has stopped
        /// </summary>
        event EventHandler NetworkStatusChangedRoamingStopped;

        /// <summary>
        /// Raised when a cellular data connection comes up.
        /// </summary>
        event EventHandler NetworkStatusChangedGPRSConnected;

        event EventHandler NetworkStatusChangedGPRSDisconnected;
    }

    /// <summary>
    /// Enum holding all possible network event types.
    /// </summary>
    public enum UploaderEventHandlerType : int
    {
        /// <summary>
        /// Values are fixed explicitly, so any stored or passed-on number keeps its meaning if
        /// members are reordered.
        /// </summary>
        WLANCONNECTED = 0,
        WLANDISCONNECTED = 1,
        CELLULARCONNECTED = 2,
        CELLULARDISCONNECTED = 3,
        ROAMINGSTARTED = 4,
        ROAMINGSTOPPED = 5
    };
}
