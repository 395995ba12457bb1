/*
 * Draws "ABC" right-aligned at (600, 100) with each of the game's three fonts between one
 * SpriteBatch Begin and End, and checks that each returned area is not empty and ends exactly at x
 * = 600.
 */
using FontShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>The game's three bitmap fonts: the area that a text drawn with an alignment covers.</summary>
    [Collection("Game")]
    public class FontRuleTests
    {
        private readonly GameFixture mGame;
        public FontRuleTests(GameFixture game) { mGame = game; }

        [Fact]
        public void RightAlignedTextReturnsTheAreaThatEndsAtItsPosition()
        {
            Rectangle[] areas = mGame.Get(() =>
            {
                Variables variables = Game1.mVariables;
                Vector2 at = new Vector2(600, 100);
                int[] noOffsets = { 0 };
                Shared.mSpriteBatch.Begin();
                // End runs in finally, so a failed draw does not leave the shared batch begun for
                // later tests.
                try
                {
                    return new[]
                    {
                        variables.mFont_Felix_Titling_48.DrawText("ABC", at, Fonts.Felix_Titling_48.FontStyle.Regular, Color.White, Align.Right, Vector2.One, 0, 0, SpriteEffects.None, noOffsets),
                        variables.mFont_Digital_Readout_CondUpright_24.DrawText("ABC", at, Fonts.Digital_Readout_CondUpright_24.FontStyle.Bold, Color.White, Align.Right, Vector2.One, 0, 0, SpriteEffects.None, noOffsets),
                        variables.mFont_Lucida_Console_20.DrawText("ABC", at, Fonts.Lucida_Console_20.FontStyle.Regular, Color.White, Align.Right, Vector2.One, 0, 0, SpriteEffects.None, noOffsets),
                    };
                }
                finally { Shared.mSpriteBatch.End(); }
            });
            // The area's text is the assert's message, so a failure shows the rectangle.
            Assert.All(areas, area => Assert.True(area.Width > 0 && area.Right == 600, area.ToString()));
        }
    }
}
