using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EZFX.SharedCode;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// Create a new instance of ParticleEmitter2D in your XNA Game. Initialize method must be called before attempting to
    /// use this class. Do not pass the spriteBatch object to the AddParticles method.  Rather pass it to the
    /// Draw method as an argument.  See documentation for more information.
    /// </summary>
    public class ParticleEmitter2DComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        ParticleEmitter2D m_ParticleEmitter2DBase;
        Game m_game;
        SpriteBatch m_spriteBatch;
        Texture2D m_texture;
        public ParticleEmitter2DComponent(SpriteBatch spriteBatch, Game game, ParticleSettings particleSettings2D, int howManyEffects) : 
            base(game)
        {
            // Uses the constructor without content, so the pool is built later in LoadContent and
            // the texture is managed by this component.
            m_ParticleEmitter2DBase = new ParticleEmitter2D(particleSettings2D, howManyEffects);
            m_game = game;
            m_spriteBatch = spriteBatch;

            // Adds itself to the game's components, so the caller must not add it again or it will
            // be updated and drawn twice.
            m_game.Components.Add(this);
        }

        public void ResetEffectCount(int howManyEffects)
        {
            // Failures are logged and swallowed, so the caller cannot tell whether the resize took
            // effect.
            try
            {
                m_ParticleEmitter2DBase.ResetEffectCount(howManyEffects);
                // Only resets the draw order and base setup; the pool was already rebuilt by
                // ResetEffectCount above.
                this.Initialize();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Override of the Initialize method, this will initialize some components of XNA game and our emitter.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                // Always additive order, even if the settings use alpha blending.
                this.DrawOrder = m_ParticleEmitter2DBase.AdditiveDrawOrder;

                if (m_game != null)
                {
                    base.Initialize();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Override of the LoadContent method, this will LoadContent the Texture that is associated
        /// with the settings you selected.
        /// </summary>
        protected override void LoadContent()
        {
            try
            {
                // For a DrawableGameComponent, base.Initialize is what calls LoadContent, so the
                // texture and pool are set up at that point.
                base.LoadContent();

                // Ensure the texture exists or try to load it
                if (m_texture == null)
                {
                    if (string.IsNullOrEmpty(m_ParticleEmitter2DBase.Settings.m_TextureFilename))
                    {
                        throw new InvalidOperationException("m_textureFilename is missing");
                    }

                    // Loaded once and kept; later LoadContent calls reuse this texture.
                    m_texture = m_game.Content.Load<Texture2D>(m_ParticleEmitter2DBase.Settings.m_TextureFilename);
                }


                // Builds the pool, so emitting before LoadContent has run throws in InitParticles.
                m_ParticleEmitter2DBase.Initialize(ref m_texture);

            }
            catch (Exception ex)
            {
                // A missing texture filename is logged here rather than passed up, leaving the
                // emitter uninitialised.
                Error.Write_Ex(ex);
            }
        }


        /// <summary>
        /// <para>Call this method to reset all particles in the system.  If done during runtime you might experience some
        /// undesirable behavior, like resetting your particle effect at inapropriate times.</para>
        /// </summary>
        public void ResetParticles()
        {
            m_ParticleEmitter2DBase.ResetParticles();
        }


        /// <summary>
        /// Add particles as a one-time emission.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            m_ParticleEmitter2DBase.AddParticles(where);
        }


        /// <summary>
        /// <para>With respect to the sub class release, it is suggested that one can override this method
        /// to provided custom functionality.  In turn, one can call the UpdateBase method to provision
        /// the core particle update routine.</para>
        /// <para>This method can be used when you do not have any moving particle emitter effects or
        /// what you are attempting to accomplish with your effect is not compensating for moving particle
        /// emitters.</para>
        /// <para>Try to use this method when your particle emitter is in a fixed position, such as a
        /// camp fire.  If your particle emitter is moving then you might want to consider using a different
        /// update routine.</para>
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Always passes a zero offset, so the component cannot make trails.
            m_ParticleEmitter2DBase.UpdateBase(gameTime, Vector2.Zero);

            if (m_game != null)
            {
                base.Update(gameTime);
            }
        }


        /// <summary>
        /// Override of the Draw method, this will draw our components in the emitter component.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The component runs its own Begin, so the batch it shares must not already be open.
            m_spriteBatch.Begin(SpriteSortMode.Deferred, m_ParticleEmitter2DBase.Settings.m_SpriteBlendMode.ToBlendState());

            // draw the particle
            m_ParticleEmitter2DBase.DrawBase(ref m_spriteBatch, ref m_texture);
            m_spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
