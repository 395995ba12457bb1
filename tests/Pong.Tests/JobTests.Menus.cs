/*
 * Drives the main menu's jobs in the shared game from GameFixture, pressing keys through the
 * virtual pads and reading game statics on the game's thread through Get. Each test starts with
 * InMainMenu, which waits for a quiet main menu and records the logged error count. Each test ends
 * with BackInMainMenu, which puts the cursor back on Local Game and checks that no error was
 * logged since. Tests run in name order in one game process, so J10 unhooks its Exiting handler
 * and J12 turns trial mode back on in finally blocks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Pong.Tests
{
    /// <summary>The main menu's jobs: moving, Purchase, Credits, Exit Game, Xbox Live and System Link.</summary>
    public partial class JobTests
    {
        /// <summary>
        /// Read on the game's thread, so each use costs one frame.
        /// </summary>
        private Enums.MainMenu MainMenuItem { get { return mGame.Get(() => Menus.mMainMenu_SelectedItem); } }
        private string ErrorMessage { get { return mGame.Get(() => Variables.mErrorMessage); } }

        /// <summary>Waits for the main menu with no session, no dialog and no button debounce; gives the error count.</summary>
        private int InMainMenu()
        {
            // Waits with Until's default of fifteen seconds for every dialog, prompt and debounce
            // queue to be gone, so the next press lands on the menu itself.
            Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.MainMenu && Game1.mNetworkHelper.NetworkSession == null
                && string.IsNullOrEmpty(Variables.mErrorMessage) && string.IsNullOrEmpty(Variables.mTrialMessage) && !Variables.mShowExitPrompt
                && !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput)));
            // The count is taken only after the menu has settled, so BackInMainMenu can compare
            // against it.
            return mGame.Get(() => SharedCode.Error.mCount);
        }

        /// <summary>Back on Local Game in the main menu, with nothing logged since the start.</summary>
        private void BackInMainMenu(int errors)
        {
            // Returning the cursor to Local Game leaves the menu where the later tests expect it.
            SelectMainMenu(Enums.MainMenu.Local);
            Assert.Equal(errors, InMainMenu());
        }

        /// <summary>Moves the main menu's cursor down (the menu wraps) to the item.</summary>
        private void SelectMainMenu(Enums.MainMenu item)
        {
            // At most seven presses; if the item is still not selected after them, the assert
            // fails rather than looping on.
            for (int i = 0; i < 7 && MainMenuItem != item; i++) { PressSettled(Keys.Down); }
            Assert.Equal(item, MainMenuItem);
        }

        /// <summary>Presses once the button debounce of the last press is over.</summary>
        private void PressSettled(params Keys[] keys)
        {
            // Press only waits for the pads to be at rest, so this first waits for the
            // HaltButtonInput queue of the last press to end.
            Assert.True(mGame.Until(() => !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput)));
            mGame.Press(keys);
        }

        [Fact]
        public void J02_MainMenuMovesAndWrapsThroughPurchaseAndAChooses()
        {
            // The error count from here is compared again in BackInMainMenu at the end.
            int errors = InMainMenu();
            SelectMainMenu(Enums.MainMenu.Local);
            // Up from Local Game lands on Purchase, and a second Up wraps round to Exit.
            mGame.Press(Keys.Up);
            Assert.Equal(Enums.MainMenu.Purchase, MainMenuItem);
            mGame.Press(Keys.Up);
            Assert.Equal(Enums.MainMenu.Exit, MainMenuItem);
            mGame.Press(Keys.Down);
            Assert.Equal(Enums.MainMenu.Purchase, MainMenuItem);
            // This key jumps from Purchase straight to Local Game, not one step down.
            mGame.Press(Keys.D8);
            Assert.Equal(Enums.MainMenu.Local, MainMenuItem);
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.GameState.DifficultyMenu, State);
            mGame.Press(Keys.Back);
            BackInMainMenu(errors);
        }

        [Fact]
        public void J03_PurchaseWithoutLiveProfileShowsMessageThatADismisses()
        {
            int errors = InMainMenu();
            SelectMainMenu(Enums.MainMenu.Purchase);
            mGame.Press(Keys.Enter);
            Assert.Contains("must be signed in to an XBOX Live enabled profile", ErrorMessage);
            // The message is dismissed only after the debounce of the press that opened it; an
            // earlier press would not close it.
            PressSettled(Keys.Enter);
            Assert.Equal("", ErrorMessage);
            Assert.Equal(Enums.GameState.MainMenu, State);
            BackInMainMenu(errors);
        }

        [Fact]
        public void J09_CreditsScrollAndReturn()
        {
            int errors = InMainMenu();
            SelectMainMenu(Enums.MainMenu.Credits);
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.GameState.CreditsScreen, State);
            // The credits must first scroll far enough that holding Up for twenty frames can show
            // a smaller offset.
            Assert.True(mGame.Until(() => Menus.mCreditsYPosition_Offset >= 20, 5));
            int offset = mGame.Get(() => Menus.mCreditsYPosition_Offset);
            // Holding Up for twenty frames and then releasing should move the credits back,
            // lowering the offset.
            mGame.Hold(Keys.Up);
            mGame.WaitFrames(20);
            mGame.Hold();
            Assert.True(mGame.Get(() => Menus.mCreditsYPosition_Offset) < offset);
            mGame.Press(Keys.Back);
            BackInMainMenu(errors);
        }

        [Fact]
        public void J10_ExitPromptInTrialGivesLiveMessageCancelsAndExits()
        {
            int errors = InMainMenu();
            SelectMainMenu(Enums.MainMenu.Exit);
            mGame.Press(Keys.Enter);
            Assert.True(mGame.Get(() => Variables.mShowExitPrompt));
            mGame.Press(Keys.Enter);
            Assert.Contains("must be signed in to an XBOX Live enabled profile", ErrorMessage);
            PressSettled(Keys.Enter);
            Assert.Equal("", ErrorMessage);
            // Y takes the game's real exit (Game.Exit); cancelling the framework's Exiting event at
            // the end of that frame keeps the shared game running.
            int exits = 0;
            // Counts each Exiting event and cancels it, so the press reaches Game.Exit but the
            // shared game keeps running.
            System.EventHandler<ExitingEventArgs> cancel = (s, e) => { exits++; e.Cancel = true; };
            mGame.Do(() => mGame.Game.Exiting += cancel);
            // The finally removes the handler even if the press fails, so the fixture's own
            // Game.Exit in Dispose is not cancelled.
            try { PressSettled(Keys.O); }
            finally { mGame.Do(() => mGame.Game.Exiting -= cancel); }
            Assert.Equal(1, exits);
            PressSettled(Keys.Back);
            Assert.False(mGame.Get(() => Variables.mShowExitPrompt));
            BackInMainMenu(errors);
        }

        [Fact]
        public void J12_NetworkGatedInTrialThenMenuMatchAndSearchBehindIt()
        {
            int errors = InMainMenu();
            SelectMainMenu(Enums.MainMenu.XboxLive);
            mGame.Press(Keys.Enter);
            Assert.StartsWith("Not available in Trial mode!", mGame.Get(() => Variables.mTrialMessage));
            // With trial mode still on, Enter picks Purchase in the trial message, and that gives
            // the Live profile error.
            PressSettled(Keys.Enter); // Purchase, with no Xbox LIVE profile
            Assert.Contains("XBOX Live enabled profile", ErrorMessage);
            PressSettled(Keys.Enter);
            SelectMainMenu(Enums.MainMenu.SystemLink);
            mGame.Press(Keys.Enter);
            Assert.StartsWith("Not available in Trial mode!", mGame.Get(() => Variables.mTrialMessage));
            PressSettled(Keys.Back);
            InMainMenu();

            // Turning trial mode off opens the network menus; the finally turns it back on for
            // what runs after.
            mGame.Do(() => Guide.SetTrialModeForTest(false));
            try
            {
                // Matchmaking searches (finding nothing, it keeps searching); B goes back.
                mGame.Press(Keys.Enter);
                Assert.Equal(Enums.GameState.NetworkMenu, State);
                mGame.Press(Keys.Enter);
                Assert.Equal(Enums.GameState.MatchmakingMenu, State);
                mGame.WaitFrames(10);
                // After ten frames the search is still running with no session, because finding
                // nothing it keeps searching.
                Assert.True(mGame.Get(() => Variables.mSearching && Game1.mNetworkHelper.NetworkSession == null));
                mGame.Press(Keys.Back);
                Assert.Equal(Enums.GameState.NetworkMenu, State);
                Assert.False(mGame.Get(() => Variables.mSearching));

                // Create Match, Invite Only, Hard, pad One on Red, Start: the host's lobby.
                foreach (Keys key in new[] { Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Right, Keys.P }) { mGame.Press(key); }
                // Waits for the session to exist and the loading screen to close before reading
                // it.
                Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession != null && !Variables.mShowLoading));
                // Invite Only gives one private slot; session properties 2 and 3 hold the chosen
                // difficulty and side.
                Assert.Equal(new object[] { NetworkSessionType.SystemLink, 1, (int)Enums.Difficulty.Hard, (int)Enums.ScreenSide.Right, Enums.GameState.GamePlay },
                    mGame.Get(() => { NetworkSession n = Game1.mNetworkHelper.NetworkSession; return new object[] { n.SessionType, n.PrivateGamerSlots, n.SessionProperties[2], n.SessionProperties[3], Game1.mVariables.mGameState }; }));

                // Lobby menu (Start), up to Exit Lobby: the session ends, back to the network menu.
                PressSettled(Keys.P);
                mGame.Press(Keys.Up);
                mGame.Press(Keys.Enter);
                // Leaving the host's lobby ends the session, and the game goes back to the network
                // menu.
                Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.NetworkMenu && Game1.mNetworkHelper.NetworkSession == null, 5));
                PressSettled(Keys.Back);
            }
            finally { mGame.Do(() => Guide.SetTrialModeForTest(true)); }
            // Runs after trial mode is on again, so the menu is checked in the state the other
            // tests expect.
            BackInMainMenu(errors);
        }
    }
}
