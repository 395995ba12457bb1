using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// A pad's press counts on the frame it goes down (menus move one step per press); a hold counts
    /// every frame.
    /// </summary>
    public class ControllerRuleTests
    {
        [Fact]
        public void APressCountsOnceWhenItGoesDownAndAHoldOnEveryFrame()
        {
            Buttons button = Buttons.A;
            GamePadState down = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(button), new GamePadDPad());
            ControllerState pad = new ControllerState(PlayerIndex.One);
            string frames = string.Join(" ", new[] { down, down, new GamePadState(), down }.Select(state =>
            {
                pad.SetState_Current(state);
                string seen = (pad.IsButtonPressed(button) ? "P" : "-") + (pad.IsButtonPressed(button, true) ? "H" : "-");
                pad.EqualizeStates();
                return seen;
            }));
            Assert.Equal("PH -H -- PH", frames);
        }
    }
}
