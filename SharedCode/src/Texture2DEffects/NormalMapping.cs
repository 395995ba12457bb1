/*
 * Draws a texture lit through a normal map, with a light direction that moves over time, using a
 * sprite batch that applies the loaded normalmap effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Texture2DEffects
{
	public class NormalMapping
	{

		Effect normalmapEffect;

		public void LoadContent()
		{
            try
            {
                normalmapEffect = Shared.Content.Load<Effect>(
                    @"Texture2DEffects\normalmap");
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

		public void DrawEffect(
			Texture2D normalMapTexture,
			Texture2D targetTexture,
			Rectangle outputRectangle,
			Color textureColor,
			float intensity)
		{
            try
            {
                Shared.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, normalmapEffect);

                // The sprite batch fills slot 0 with the drawn texture, and the normal map is
                // bound to slot 1 for the effect to read.
                Shared.mGame.GraphicsDevice.Textures[1] = normalMapTexture;

                Vector2 lights2Dpos = Shared.MoveInCircle(intensity);
                double time = Shared.mGameTime.TotalGameTime.TotalSeconds;
                // Height swings between 0.4 and 0.6, following the cosine of 0.75 times the game
                // seconds.
                float lightsHeight = 0.5f + (float)Math.Cos(time * 0.75) * 0.1f;

                // A 2D position of (0,0) with height 0.5 gives (0,0,0.5), which normalizes to
                // (0,0,1), light straight on. A higher value scales X-Y up and shrinks Z, tilting
                // the light further.
                Vector3 lightDir = new Vector3(lights2Dpos * lightsHeight, 1f - lightsHeight);
                lightDir.Normalize();

                normalmapEffect.Parameters["LightDirection"].SetValue(lightDir);


                // The batch applies the effect when it submits its geometry at End.
                Shared.mSpriteBatch.Draw(targetTexture, outputRectangle, textureColor);

                Shared.mSpriteBatch.End();
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
	}
}
