using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// The game's jobs, played through the real Game1 with the virtual pads, in name order.
    /// Each test after J01 starts and ends in the main menu with no session.
    /// </summary>
    [Collection("Game")]
    public partial class JobTests
    {
        private readonly GameFixture mGame;
        public JobTests(GameFixture game) { mGame = game; }

        private Enums.GameState State { get { return mGame.Get(() => Game1.mVariables.mGameState); } }

        [Fact]
        public void J01_StartShowsSplashThenCopyrightThenMainMenuWithPadOneSignedIn()
        {
            Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.MainMenu, 20));
            Assert.Equal(new[] { Enums.GameState.Splash, Enums.GameState.Copyright, Enums.GameState.MainMenu }, mGame.Get(() => mGame.States.GetRange(0, 3).ToArray()));
            Assert.Equal(PlayerIndex.One, mGame.Get(() => Gamer.SignedInGamers[0].PlayerIndex));
        }
    }
}
