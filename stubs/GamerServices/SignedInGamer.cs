// Stand-in for the console's XNA GamerServices SignedInGamer and its sign-in events: offline
// profiles named "Player1".."Player4" after their pad; none is signed in to Xbox LIVE.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player" + ((int)playerIndex + 1);
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }

        // Signs in the profile of a pad that has none and raises SignedIn; false when it had one.
        internal static bool SignIn(PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(SignedInGamers);
            if (gamers.Exists(g => g.PlayerIndex == playerIndex)) { return false; }

            SignedInGamer gamer = new SignedInGamer(playerIndex);
            gamers.Add(gamer);
            gamers.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
            SignedInGamers = new GamerCollection<SignedInGamer>(gamers);

            if (SignedIn != null) { SignedIn(null, new SignedInEventArgs(gamer)); }
            return true;
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }
}
