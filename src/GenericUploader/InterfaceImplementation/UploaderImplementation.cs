using System;
using Microsoft.Phone.Net.NetworkInformation;
using GenericUploader.InterfaceDeclaration;

namespace GenericUploader.InterfaceImplementation
{
    /// <summary>
    /// Maps the platform's network notifications onto the uploader's network events. Wi-Fi and
    /// Ethernet count as WLAN or LAN, mobile broadband as GPRS; roaming is read from the mobile
    /// interface's characteristics.
    /// </summary>
    public class UploaderImplementation : IUploaderInterface
    {
        private bool roaming = false;

        protected event EventHandler WLANOrLANConnectedEventHandler;
        protected event EventHandler WLANOrLANDisconnectedEventHandler;
        protected event EventHandler GPRSConnectedEventHandler;
        protected event EventHandler GPRSDisconnectedEventHandler;
        protected event EventHandler RoamingStartedEventHandler;
        protected event EventHandler RoamingStoppedEventHandler;

        public event EventHandler NetworkStatusChangedWLANOrLANConnected
        {
            add { WLANOrLANConnectedEventHandler += value; }
            remove { WLANOrLANConnectedEventHandler -= value; }
        }

        public event EventHandler NetworkStatusChangedWLANOrLANDisconnected
        {
            add { WLANOrLANDisconnectedEventHandler += value; }
            remove { WLANOrLANDisconnectedEventHandler -= value; }
        }

        public event EventHandler NetworkStatusChangedRoamingStarted
        {
            add { RoamingStartedEventHandler += value; }
            remove { RoamingStartedEventHandler -= value; }
        }

        public event EventHandler NetworkStatusChangedRoamingStopped
        {
            add { RoamingStoppedEventHandler += value; }
            remove { RoamingStoppedEventHandler -= value; }
        }

        public event EventHandler NetworkStatusChangedGPRSConnected
        {
            add { GPRSConnectedEventHandler += value; }
            remove { GPRSConnectedEventHandler -= value; }
        }

        public event EventHandler NetworkStatusChangedGPRSDisconnected
        {
            add { GPRSDisconnectedEventHandler += value; }
            remove { GPRSDisconnectedEventHandler -= value; }
        }

        /// <summary>
        /// Detaches every handler of every network event.
        /// </summary>
        public void UnsetEventHandler()
        {
            WLANOrLANConnectedEventHandler = null;
            WLANOrLANDisconnectedEventHandler = null;
            GPRSConnectedEventHandler = null;
            GPRSDisconnectedEventHandler = null;
            RoamingStartedEventHandler = null;
            RoamingStoppedEventHandler = null;
        }

        public void NetworkConnectionStatusEventHandler(object sender, NetworkNotificationEventArgs e)
        {
            NetworkInterfaceType type = e.NetworkInterface.InterfaceType;
            bool wlan = type == NetworkInterfaceType.Wireless80211 || type == NetworkInterfaceType.Ethernet;
            bool cellular = type == NetworkInterfaceType.MobileBroadbandGsm || type == NetworkInterfaceType.MobileBroadbandCdma;

            if (e.NotificationType == NetworkNotificationType.InterfaceConnected)
            {
                Raise(wlan ? WLANOrLANConnectedEventHandler : cellular ? GPRSConnectedEventHandler : null);
            }
            else if (e.NotificationType == NetworkNotificationType.InterfaceDisconnected)
            {
                Raise(wlan ? WLANOrLANDisconnectedEventHandler : cellular ? GPRSDisconnectedEventHandler : null);
            }

            // A mobile interface that is up and carries the Roaming characteristic is roaming.
            bool nowRoaming = cellular && e.NotificationType != NetworkNotificationType.InterfaceDisconnected &&
                              (e.NetworkInterface.Characteristics & NetworkCharacteristics.Roaming) == NetworkCharacteristics.Roaming;
            if (cellular && nowRoaming != roaming)
            {
                roaming = nowRoaming;
                Raise(roaming ? RoamingStartedEventHandler : RoamingStoppedEventHandler);
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
