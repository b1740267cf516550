// Stand-in for the vendor's sign-in service: the account is kept in account.json of the
// service folder; the first sign-in on this machine makes a new player.
using System;
using System.Collections.Generic;

namespace Wellezo.Zdk
{
    public class WellezoUsersession
    {
        public long PlayerId { get; internal set; }

        // True for the player that this sign-in made.
        public bool IsNew { get; internal set; }
    }

    public static class WellezoAuth
    {
        public static WellezoUsersession SignIn()
        {
            Dictionary<string, object> account = ServiceFolder.ReadObject("account.json");
            if (account.TryGetValue("playerId", out object id) && id is long playerId)
                return new WellezoUsersession { PlayerId = playerId };
            playerId = DateTime.UtcNow.Ticks % 1000000000L + 1;
            account["playerId"] = playerId;
            ServiceFolder.WriteObject("account.json", account);
            return new WellezoUsersession { PlayerId = playerId, IsNew = true };
        }
    }
}
