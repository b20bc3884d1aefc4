using System;
using System.Collections.Concurrent;
using TA.SOLMEZO.CMS.BL.DataContract;

namespace TA.SOLMEZO.CMS.BL.CacheMgmt
{
    /// <summary>
    /// The clients logged in since the service started, by user name.
    /// </summary>
    public static class LoginCache
    {
        private static readonly ConcurrentDictionary<string, ClientInfo> loggedInClients = new ConcurrentDictionary<string, ClientInfo>(StringComparer.OrdinalIgnoreCase);

        public static void Add(ClientInfo client)
        {
            loggedInClients[client.UserName] = client;
        }

        /// <summary>
        /// True when the client's user name is logged in with the same token.
        /// </summary>
        public static bool IsLoggedIn(ClientInfo client)
        {
            ClientInfo loggedIn;
            return client != null && client.UserName != null && loggedInClients.TryGetValue(client.UserName, out loggedIn) && loggedIn.Token == client.Token;
        }
    }
}
