using KWServer.Requests;

namespace KWServer.Events
{
    /// <summary>
    /// A class for listening to and sending server-related events.
    /// </summary>
    public class ServerEvents
    {
        /// <summary>
        /// The events are static, so handlers stay registered across scenes until removed. A
        /// destroyed listener that never unsubscribes is still called.
        /// </summary>
        public delegate void BasicEvent();
        public delegate void PlayerEvent(Player player);

        /// <summary>
        /// Event denoting that the player has seen an ad.
        /// </summary>
        public static event BasicEvent PlayableAdShown;

        /// <summary>
        /// Inform other scripts that the player has just seen an ad.
        /// </summary>
        public static void SendPlayableAdShownEvent()
        {
            // With no subscribers this does nothing. If a handler throws, the handlers after it
            // are skipped and the exception reaches the caller.
            PlayableAdShown?.Invoke();
        }

        /// <summary>
        /// Event denoting that a new player had been created on the server.
        /// </summary>
        public static event PlayerEvent NewPlayer;

        /// <summary>
        /// Inform other scripts that we have just created a new player on the server.
        /// </summary>
        public static void SendNewPlayerEvent(Player player)
        {
            // The player is passed on unchecked, so handlers receive exactly what the sender gave,
            // including null.
            NewPlayer?.Invoke(player);
        }

        /// <summary>
        /// Event denoting that the server responded with the player's country code and we have parsed it.
        /// </summary>
        public static event BasicEvent ServerRecievedCountryCode;

        /// <summary>
        /// Inform other scripts that the server has sent the player's country code.
        /// </summary>
        public static void SendServerRecievedCountryCodeEvent()
        {
            ServerRecievedCountryCode?.Invoke();
        }
    }
}
