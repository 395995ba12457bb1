using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// A pad's press counts on the frame it goes down (menus move one step per press); a hold counts
    /// every frame. The states are built as MonoGame's GamePad.GetState builds them (a pulled
    /// trigger also sets its button).
    /// </summary>
    public class ControllerRuleTests
    {
        [Theory]
        [InlineData(Buttons.A)]
        [InlineData(Buttons.LeftThumbstickDown)]
        [InlineData(Buttons.RightTrigger)]
        [InlineData(Buttons.DPadUp)]
        public void APressCountsOnceWhenItGoesDownAndAHoldOnEveryFrame(Buttons button)
        {
            GamePadState down = new GamePadState(
                new GamePadThumbSticks(button == Buttons.LeftThumbstickDown ? new Vector2(0, -1) : Vector2.Zero, Vector2.Zero),
                new GamePadTriggers(0, button == Buttons.RightTrigger ? 1 : 0),
                new GamePadButtons(button == Buttons.A || button == Buttons.RightTrigger ? button : 0),
                new GamePadDPad(button == Buttons.DPadUp ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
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
