/*
 * Manages a fixed pool of pegs that all share this manager's sprite settings and content. Spawning
 * is driven by a Timer: when it ends, the first Available peg is started at a random point in the
 * safe area, and the timer restarts with a random delay. Nothing spawns until something starts
 * SpawnTimer. Update ticks the timer, then every peg, then the optional explosions. The draw
 * methods forward to every peg, so LoadContent must run before any drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
namespace Pong
{
    public class PegManager : SpriteManagerBase, ISpriteManagerBase
    {
        /// <summary>
        /// The pool size is fixed at construction and never grows. When no peg is Available, a
        /// spawn does nothing.
        /// </summary>
        public Peg[]    m_Pegs;
        /// <summary>
        /// This timer only advances when Update calls mSpawnTimer.Update.
        /// </summary>
        Timer           mSpawnTimer;
        public Timer    SpawnTimer { get { return mSpawnTimer; } }
        /// <summary>
        /// A totalPegs of zero gives an empty pool, so every loop and spawn does nothing. A
        /// negative count makes the array allocation throw, which is logged and leaves m_Pegs null.
        /// </summary>
        public PegManager(int totalPegs, SpriteSettings spriteSettings)
            : base(spriteSettings)
        {
            try
            {
                this.m_Pegs     = new Peg[totalPegs];

                for(int i=0;i< this.m_Pegs.Length;i++)
                {
                    // Every peg is given this manager as its owner along with the shared settings.
                    this.m_Pegs[i] = new Peg(spriteSettings, this);
                }

                mSpawnTimer = new Timer();
                mSpawnTimer.TimerEnded += mSpawnTimer_TimerEnded;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// The handler reschedules itself: after each spawn attempt it restarts the timer with a
        /// random delay between 1000 and 3000. This keeps spawning going even when the pool is
        /// full.
        /// </summary>
        void mSpawnTimer_TimerEnded(Timer sender)
        {
            Add(Shared.mGameTime);
            SpawnTimer.Start(Shared.mGameTime.TotalGameTime, Shared.mRandom.Next(1000, 3000));
        }

        private void Add(GameTime gameTime)
        {
            try
            {
                // A linear scan that stops at the first Available peg, so lower-indexed pegs are
                // reused first.
                foreach (Peg peg in m_Pegs)
                {
                    if (peg.m_SpriteState == SpriteState.Available)
                    {
                        peg.Start(GetNextPegLocation());
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        private Vector3 GetNextPegLocation()
        {
            // X is drawn from Left to Right and Y from Bottom to Top of the Cartesian safe area. Z
            // is always 0.
            return new Vector3(Shared.RandomF(Shared.mBounds3D_SafeArea_Cartesian.Left, Shared.mBounds3D_SafeArea_Cartesian.Right), Shared.RandomF(Shared.mBounds3D_SafeArea_Cartesian.Bottom, Shared.mBounds3D_SafeArea_Cartesian.Top), 0);
        }
        public void Dispose()
        {
            // After this call, every method that loops over m_Pegs throws on the null array, and
            // the exception is logged.
            m_Pegs = null;
        }
        public override void LoadContent()
        {
            try
            {
                // The base runs first, so the inherited model and animation textures are read only
                // after it has had the chance to set them.
                base.LoadContent();

                LoadSpriteContent();

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void LoadSpriteContent()
        {
            try
            {
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    // Every peg receives the same model and textures held by the manager.
                    this.m_Pegs[i].LoadContent(this.m_model, this.m_animationTexture_Update, this.m_animationTexture_Activate, this.m_animationTexture_Deactivate);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public bool ContentLoaded()
        {
            try
            {
                // Returns true if either the model or the update texture is set. It returns false
                // only when both are null.
                if (this.m_model != null) return true;
                if (this.m_animationTexture_Update != null) return true;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return false;
        }
        public void Update(TimeSpan elapsedTime)
        {
            try
            {
                // The timer is ticked before the pegs. If it fires here, the peg it starts is then
                // updated in the same loop.
                mSpawnTimer.Update();

                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    this.m_Pegs[i].Update(elapsedTime);
                }

                // m_explosions is optional and is skipped when null.
                if (this.m_explosions != null)
                {
                    this.m_explosions.Update(Shared.mGameTime);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Draw2DContent()
        {
            try
            {
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    this.m_Pegs[i].Draw2DContent();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Draw2DEffects()
        {
            try
            {
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    this.m_Pegs[i].Draw2DEffects();
                }
                if (this.m_explosions != null)
                {
                    // Explosions are drawn after every peg's effects.
                    this.m_explosions.Draw(Shared.mGameTime);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Draw2DThrustEffects()
        {
            try
            {
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    this.m_Pegs[i].Draw2DThrustEffects(); 
                }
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
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    // Every peg draws the manager's shared model (passed by ref) and its model
                    // texture.
                    this.m_Pegs[i].Draw3DContent(ref this.m_model, this.m_modelTexture);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public void Draw3DEffects()
        {
            try
            {
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    this.m_Pegs[i].Draw3DEffects();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        /// <summary>
        /// Returns every peg to Available so Add can hand each one out again. Each peg's activate
        /// timer is reset before the peg's own Reset.
        /// </summary>
        public void ResetSpriteState()
        {
            try
            {
                for (int i = 0; i < this.m_Pegs.Length; i++)
                {
                    // Nothing here touches mSpawnTimer, so spawning continues on its current
                    // schedule after a reset.
                    this.m_Pegs[i].m_SpriteState = SpriteState.Available;
                    this.m_Pegs[i].m_activateTimer.Reset();
                    this.m_Pegs[i].Reset();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
