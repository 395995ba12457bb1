// Stand-in for the console's XNA Guide (the system overlay): sign-in, marketplace, friends and the
// memory unit selector. Only sign-in shows an overlay, for one frame; nothing is sold, the game stays a trial.
// SetTrialModeForTest is for the tests alone: the program, its start and its settings never call it.
using System;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool mTrialMode = true;

        // True: the game has not been bought.
        public static bool IsTrialMode { get { return mTrialMode; } }

        // Only a test's own call changes the trial state.
        public static void SetTrialModeForTest(bool trialMode) { mTrialMode = trialMode; }

        // The sign-in overlay shows from ShowSignIn to the end of that frame (GamerServicesComponent).
        internal static bool mVisible = false;
        public static bool IsVisible { get { return mVisible; } }

        // Signs in a profile for the lowest pad that has none. No Xbox LIVE profiles exist here, so
        // an online-only sign-in signs in nobody.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            mVisible = true;
            if (onlineOnly) { return; }
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (SignedInGamer.SignIn(index)) { return; }
            }
        }

        // No marketplace here: nothing is bought.
        public static void ShowMarketplace(PlayerIndex player) { }

        // No friends list here.
        public static void ShowFriends(PlayerIndex player) { }

        // The one local storage device is chosen at once.
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedAsyncResult(state);
            if (callback != null) { callback(result); }
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }
    }
}
