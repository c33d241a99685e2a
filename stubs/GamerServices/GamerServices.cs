// A plain stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, trial and marketplace),
// written from its callers in this game. There is no Xbox LIVE here: nobody is signed in unless a test calls
// SignedInGamer.SignIn, and the game is a trial (unpaid) unless a test's own call sets Guide.SimulateTrialMode to false.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices {
    public class GamerServicesComponent : GameComponent {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide {
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        // There is no marketplace to reach: nothing is bought, so the game stays a trial.
        public static void ShowMarketplace(PlayerIndex player) { }
    }

    public abstract class Gamer {
        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection {
        internal readonly SignedInGamer[] gamers = new SignedInGamer[4];

        internal SignedInGamerCollection() { }

        public SignedInGamer this[PlayerIndex index] { get { return gamers[(int)index]; } }
    }

    public class GamerPrivileges {
        public bool AllowPurchaseContent { get; set; } = true;
        public bool AllowTradeContent { get; set; } = true;
        public bool AllowOnlineSessions { get; set; } = true;
    }

    public class FriendGamer : Gamer { }

    public class FriendCollection : ReadOnlyCollection<FriendGamer> {
        internal FriendCollection(IList<FriendGamer> list) : base(list) { }
    }

    public class SignedInGamer : Gamer {
        private readonly List<FriendGamer> friends = new List<FriendGamer>();

        private SignedInGamer(PlayerIndex index, string gamertag, bool is_signed_in_to_live) {
            PlayerIndex = index;
            Gamertag = gamertag;
            IsSignedInToLive = is_signed_in_to_live;
        }

        public PlayerIndex PlayerIndex { get; }
        public bool IsSignedInToLive { get; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public FriendCollection GetFriends() {
            return new FriendCollection(friends.ToArray());
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        // Test-only entry points: the game itself never signs anyone in or out.
        public static SignedInGamer SignIn(PlayerIndex index, string gamertag, bool isSignedInToLive) {
            SignedInGamer gamer = new SignedInGamer(index, gamertag, isSignedInToLive);
            SignedInGamers.gamers[(int)index] = gamer;
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
            return gamer;
        }

        public static void SignOut(PlayerIndex index) {
            SignedInGamer gamer = SignedInGamers.gamers[(int)index];
            if (gamer == null) return;
            SignedInGamers.gamers[(int)index] = null;
            SignedOut?.Invoke(null, new SignedOutEventArgs(gamer));
        }

        public void AddFriend(string gamertag) {
            friends.Add(new FriendGamer { Gamertag = gamertag });
        }
    }

    public class SignedInEventArgs : EventArgs {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }
}
