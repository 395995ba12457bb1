/*
 * Wraps a particle effect for a burning fuse. LoadContent builds the fire emitter from loaded
 * particle settings. Update advances that emitter with the shared game time, and Draw3DContent
 * draws it through the shared sprite batch, so LoadContent has to run before either of them. Each
 * method catches any exception and passes it to Error.Write_Ex instead of letting it propagate.
 */
using System;
using EZFX.EZFX2D;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SharedCode;

namespace Pong
{
    public class Fuse
    {
        public Texture2D m_braidTexture;

        public EZFX.EZFX2D.ParticleEmitter2D m_fuseFire;
        public EZFX.EZFX2D.ParticleEmitter2D m_fuseSmoke;
        public EZFX.EZFX2D.ParticleEmitter2D m_fuseExplosion;

        public Vector2 m_position;
        public Vector2 m_scale;

        public Fuse()
        { }
        public void LoadContent()
        {
            try
            {
                // If loading the settings fails, m_fuseFire stays null. Later Update and
                // Draw3DContent calls then throw, and their own catch blocks log the exception.
                m_fuseFire = new EZFX.EZFX2D.ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(@".\ParticleSettings\CindersAndAshes"), 3);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Update(TimeSpan elapsedTime)
        {
            try
            {
                m_fuseFire.Update(Shared.mGameTime);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Draw3DContent()
        {
            try
            {
                m_fuseFire.Draw(ref Shared.mSpriteBatch);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
