/*
 * Routes network-status subscriptions for the YouTube uploader to events inherited from
 * UploaderImplementation. Callers pick an event through an UploaderEventHandlerType value, and
 * SetNetworkEventHandler and UnsetNetworkEventHandler map that value to the matching inherited
 * event. A shared instance comes from Instance.
 */
using System;
using System.Windows;
using GenericUploader.InterfaceDeclaration;
using GenericUploader.InterfaceImplementation;

namespace YouTubeUploader.InterfaceImplementation
{
    public class YoutubeUploaderImpl : UploaderImplementation
    {
        /// <summary>
        /// Backing field for Instance; stays null until Instance is first read.
        /// </summary>
        private static YoutubeUploaderImpl _instance;

        /// <summary>
        /// The constructor is public, so an object made with new is separate from the one Instance
        /// returns and has its own subscriptions.
        /// </summary>
        public YoutubeUploaderImpl()
        {
        }

        /// <summary>
        /// Creates the object on first access and returns that same object on every later call.
        /// </summary>
        public static YoutubeUploaderImpl Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new YoutubeUploaderImpl();
                }
                return _instance;
            }
        }

        public void SetNetworkEventHandler(UploaderEventHandlerType action, EventHandler handler)
        {
            // An action value with no matching case falls through the switch, so the handler is
            // silently not subscribed.
            switch (action)
            {
                case UploaderEventHandlerType.WLANCONNECTED:
                    WLANOrLANConnectedEventHandler += handler;
                    break;
                case UploaderEventHandlerType.WLANDISCONNECTED:
                    WLANOrLANDisconnectedEventHandler += handler;
                    break;
                case UploaderEventHandlerType.CELLULARCONNECTED:
                    GPRSConnectedEventHandler += handler;
                    break;
                case UploaderEventHandlerType.CELLULARDISCONNECTED:
                    GPRSDisconnectedEventHandler += handler;
                    break;
                case UploaderEventHandlerType.ROAMINGSTARTED:
                    RoamingStartedEventHandler += handler;
                    break;
                case UploaderEventHandlerType.ROAMINGSTOPPED:
                    RoamingStoppedEventHandler += handler;
                    break;
            }
        }
        public void UnsetNetworkEventHandler(UploaderEventHandlerType action, EventHandler handler)
        {
            // Mirrors the cases in SetNetworkEventHandler. To undo a subscription, pass the same
            // action and handler that were used to add it.
            switch (action)
            {
                case UploaderEventHandlerType.WLANCONNECTED:
                    WLANOrLANConnectedEventHandler -= handler;
                    break;
                case UploaderEventHandlerType.WLANDISCONNECTED:
                    WLANOrLANDisconnectedEventHandler -= handler;
                    break;
                case UploaderEventHandlerType.CELLULARCONNECTED:
                    GPRSConnectedEventHandler -= handler;
                    break;
                case UploaderEventHandlerType.CELLULARDISCONNECTED:
                    GPRSDisconnectedEventHandler -= handler;
                    break;
                case UploaderEventHandlerType.ROAMINGSTARTED:
                    RoamingStartedEventHandler -= handler;
                    break;
                case UploaderEventHandlerType.ROAMINGSTOPPED:
                    RoamingStoppedEventHandler -= handler;
                    break;
            }

        }

        /// <summary>
        /// Bulk counterpart to the per-event removal above. Which handlers it clears is decided
        /// entirely by the inherited UnsetEventHandler.
        /// </summary>
        public void UnsetNetworkEventHandlers()
        {
            UnsetEventHandler();
        }
    }
}
