/*
 * Owns the single Ball and supplies the feedback that Ball asks for: sounds, particle bursts,
 * points, rumble and network messages for wall bounces, paddle hits, goals and blaster spikes.
 * LoadContent must run before any of those callbacks or Update, since the sound and emitter fields
 * start null. Each frame Update moves the ball unless a local game is paused, and it always
 * advances the emitters. The draw methods forward to the ball and then draw the emitters.
 * SpawnBall starts a round and ResetSpriteState returns the ball to rest.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedCode;
using EZFX.EZFX2D;
using Generic = System.Collections.Generic;

namespace Pong
{
    public class BallManager : SpriteManagerBase, ISpriteManagerBase
    {
        public Ball m_Ball;
        /// <summary>
        /// The sounds and emitters stay null until LoadContent; the wall and paddle bounce sounds
        /// load the same clip.
        /// </summary>
        public SoundEffect m_SoundEffect_Bounce = null;
        public SoundEffect m_SoundEffect_PaddleBounce = null;
        public SoundEffect m_SoundEffect_Spike = null;
        public SoundEffect m_SoundEffect_Goal = null;
        private ParticleEmitter2D mBounce = null;
        private ParticleEmitter2D mGoalExplosion = null;
        private ParticleEmitter2D mBlueBounceRing = null;
        private ParticleEmitter2D mRedBounceRing = null;
        /// <summary>
        /// Set to 3 by SpawnBall; read and written through BallSpeed.
        /// </summary>
        private float mBallSpeed = 0;
        public float BallSpeed
        {
            get
            {
                return mBallSpeed;
            }
            set
            {
                mBallSpeed = value;
            }
        }

        /// <summary>
        /// Builds the one ball with the manager's settings and with this manager as its owner.
        /// </summary>
        public BallManager(int totalBalls, SpriteSettings spriteSettings)
            : base(spriteSettings)
        {
            try
            {
                m_Ball = new Ball(spriteSettings, this);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Plays the wall sound at half volume with a slight pitch raise and bursts bounce
        /// particles where the ball is. A ball last hit by Left gets a blue ring and 5 points for
        /// the left paddle. Any other value, None included, gets a red ring and 5 points for the
        /// right paddle.
        /// </summary>
        public void WallCollision() // Wall collision - can be delegate
        {
            try
            {
                m_SoundEffect_Bounce.Play(0.5f, 0.1f, 0f);
                if (m_Ball.m_LastHitBy == Enums.ScreenSide.Left) {

                    mBounce.AddParticles(m_Ball.Position_Polar);
                    mBlueBounceRing.AddParticles(m_Ball.Position_Polar);
                    Game1.mVariables.Paddle_Left.AddPoints(5, m_Ball.Center_Polar);
                }
                else
                {
                    mBounce.AddParticles(m_Ball.Position_Polar);
                    mRedBounceRing.AddParticles(m_Ball.Position_Polar);
                    Game1.mVariables.Paddle_Right.AddPoints(5, m_Ball.Center_Polar);
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Feedback for a paddle hit on the given side. With sendPacketData, the host posts to
        /// ServerMessages and a client to ClientMessages, both carrying the side and the ball's
        /// position and velocity. It then plays the paddle sound, bursts particles at the ball's
        /// center and gives 10 points to that side, or to the right paddle for any side other than
        /// Left.
        /// </summary>
        public void PlayerCollision(Enums.ScreenSide side, bool sendPacketData) // Left / Right / Player vs CPU... 
        {
            try
            {
                // send player collision
                if (sendPacketData)
                {
                    if (Game1.mNetworkHelper.NetworkSession.IsHost)
                    {
                        Game1.mNetworkHelper.ServerMessages.Add(
                            NetworkMessage.MessageType.SendPlayerCollision,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            side, m_Ball.m_position_cartesian, m_Ball.m_velocity_cartesian);
                    }
                    else
                    {
                        Game1.mNetworkHelper.ClientMessages.Add(
                            NetworkMessage.MessageType.SendPlayerCollision, 0,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            side, m_Ball.m_position_cartesian, m_Ball.m_velocity_cartesian);
                    }
                }

                m_SoundEffect_PaddleBounce.Play(0.5f, 0, 0f);
                mBounce.AddParticles(m_Ball.Center_Polar);
                
                if (side == Enums.ScreenSide.Left)
                {
                    Game1.mVariables.Paddle_Left.AddPoints(10, m_Ball.Center_Polar);
                    // Rumble happens only for a signed-in gamer, whose PlayerIndex picks the
                    // controller.
                    if (Game1.mVariables.Paddle_Left.SignedInGamer != null)
                    {
                        // Queues a full-strength sequential rumble on this controller for
                        // rumbleMilliseconds (300).
                        Game1.mVariables.mRumbleManager.Add(Game1.mVariables.Paddle_Left.SignedInGamer.PlayerIndex, new Vector2(1.0f, 1.0f), Rumble.Interval.Milliseconds, Ball.rumbleMilliseconds, Rumble.OrderType.sequential);
                    }
                }
                else
                {
                    Game1.mVariables.Paddle_Right.AddPoints(10, m_Ball.Center_Polar);
                    if (Game1.mVariables.Paddle_Right.SignedInGamer != null)
                    {
                        Game1.mVariables.mRumbleManager.Add(Game1.mVariables.Paddle_Right.SignedInGamer.PlayerIndex, new Vector2(1.0f, 1.0f), Rumble.Interval.Milliseconds, Ball.rumbleMilliseconds, Rumble.OrderType.sequential);
                    }
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// scoreeSide is the side that was scored on: the opposite paddle gets a goal, a RoundsWon
        /// stat and 100 points, and the scored-on paddle is set to show 10 explosions. The first
        /// gravity entry of the goal explosion is set to +250 on Y for a left goal and -250 for a
        /// right one. Any other side changes no score, but the explosion and sound still play, with
        /// whatever gravity was set last.
        /// </summary>
        public void PlayerScored(Enums.ScreenSide scoreeSide)
        {
            try
            {
                int ExplosionsToDisplay = 10;
                int directionY = 250;
                if (scoreeSide == Enums.ScreenSide.Left) // Left Player got scored on
                {
                    mGoalExplosion.Settings.m_GravityX[0].Y = directionY;
                    Game1.mVariables.Paddle_Right.m_goals++;
                    Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.RoundsWon]++;
                    Game1.mVariables.Paddle_Right.AddPoints(100, m_Ball.Center_Polar);
                    Game1.mVariables.Paddle_Left.m_ExplosionsToDisplay = ExplosionsToDisplay;
                }
                else if (scoreeSide == Enums.ScreenSide.Right) // Right Player got scored on
                {
                    mGoalExplosion.Settings.m_GravityX[0].Y = -directionY;
                    Game1.mVariables.Paddle_Left.m_goals++;
                    Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.RoundsWon]++;
                    Game1.mVariables.Paddle_Left.AddPoints(100, m_Ball.Center_Polar);
                    Game1.mVariables.Paddle_Right.m_ExplosionsToDisplay = ExplosionsToDisplay;
                }
                
                // Three goal particles appear at the ball's position, then the goal sound plays at
                // 0.3 volume.
                mGoalExplosion.AddParticles(m_Ball.Position_Polar, 3);

                m_SoundEffect_Goal.Play(.3f, 0f, 0f);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Plays the spike sound at quarter volume when a blaster hits the ball.
        /// </summary>
        public void BallSpiked()
        {
            try
            {
                m_SoundEffect_Spike.Play(.25f, 0f, 0f);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        public void Dispose()
        {
            m_Ball = null;
        }

        /// <summary>
        /// Base content loads first. LoadSpriteContent then hands the manager's model and three
        /// animation textures to the ball. Each emitter is built from particle settings loaded
        /// through the shared content manager.
        /// </summary>
        public override void LoadContent()
        {
            try
            {
                base.LoadContent();
                LoadSpriteContent();
                m_SoundEffect_Bounce = Shared.Content.Load<SoundEffect>(".\\Audio\\BounceClip1");
                m_SoundEffect_PaddleBounce = Shared.Content.Load<SoundEffect>(".\\Audio\\BounceClip1");
                m_SoundEffect_Spike = Shared.Content.Load<SoundEffect>(".\\Audio\\Spike4");
                m_SoundEffect_Goal = Shared.Content.Load<SoundEffect>(".\\Audio\\Goal1");
                mBounce = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\BallBounce"), 5, Shared.Content);
                mGoalExplosion = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\GoalExplosion"), 3, Shared.Content);
                mBlueBounceRing = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\RingBlue"), 5, Shared.Content);
                mRedBounceRing = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\RingRed"), 5, Shared.Content);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        public void LoadSpriteContent()
        {
            try
            {
                m_Ball.LoadContent(m_model, m_animationTexture_Update, m_animationTexture_Activate, m_animationTexture_Deactivate);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Reports loaded when either the model or the update animation texture is present, so a
        /// sprite with only one of them still counts.
        /// </summary>
        public bool ContentLoaded()
        {
            try
            {
                if (m_model != null)
                    return true;
                else if (m_animationTexture_Update != null)
                    return true;
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
            return false;
        }

        /// <summary>
        /// The ball moves in any non-local session even while paused, and in a local one only when
        /// Variables.mPaused is false. Explosions and emitters update regardless, so particles play
        /// out during a pause.
        /// </summary>
        public void Update(System.TimeSpan elapsedTime)
        {
            try
            {
                if (Game1.mNetworkHelper.NetworkSession.SessionType != Microsoft.Xna.Framework.Net.NetworkSessionType.Local ||
                    (Variables.mPaused == false))
                {
                    m_Ball.Update(elapsedTime, Shared.mGameTime, Game1.mVariables.mPegManager);
                }

                if (m_explosions != null)
                {
                    m_explosions.Update(Shared.mGameTime);
                }
                mBounce.Update(Shared.mGameTime);
                mGoalExplosion.Update(Shared.mGameTime);
                mBlueBounceRing.Update(Shared.mGameTime);
                mRedBounceRing.Update(Shared.mGameTime);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        public void Draw2DContent()
        {
            try
            {
                m_Ball.Draw2DContent();
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Ball effects are drawn first, then explosions, then the four emitters on the shared
        /// sprite batch in a fixed order.
        /// </summary>
        public void Draw2DEffects()
        {
            try
            {
                m_Ball.Draw2DEffects();
                if (m_explosions != null)
                {
                    m_explosions.Draw(Shared.mGameTime);
                }
                mBounce.Draw(ref Shared.mSpriteBatch);
                mGoalExplosion.Draw(ref Shared.mSpriteBatch);
                mBlueBounceRing.Draw(ref Shared.mSpriteBatch);
                mRedBounceRing.Draw(ref Shared.mSpriteBatch);
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        public void Draw2DThrustEffects()
        {
            try
            {
                m_Ball.Draw2DThrustEffects();
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// The ball's model is drawn only while the ball is active.
        /// </summary>
        public void Draw3DContent()
        {
            try
            {
                if (m_Ball.m_SpriteState == SpriteState.Active)
                {
                    m_Ball.Draw3DContent(ref m_model, m_modelTexture);
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        public void Draw3DEffects()
        {
            try
            {
                m_Ball.Draw3DEffects();
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Returns the ball to the available state: its activation timer restarts, it is recentered
        /// with zero velocity, and it is credited to no side.
        /// </summary>
        public void ResetSpriteState()
        {
            try
            {
                m_Ball.m_SpriteState = SpriteState.Available;
                m_Ball.m_activateTimer.Reset();
                m_Ball.ReCenterBall();
                m_Ball.m_LastHitBy = Enums.ScreenSide.None;
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Counts the single ball, so the result is 0 or 1.
        /// </summary>
        public int ActiveBalls
        {
            get
            {
                int totalActive = 0;
                if (m_Ball.m_SpriteState == SpriteState.Active)
                {
                    totalActive++;
                }
                return totalActive;
            }
        }

        /// <summary>
        /// Returns the ball when it is active, otherwise null.
        /// </summary>
        public Ball GetActiveBall
        {
            get
            {
                if (m_Ball.m_SpriteState == SpriteState.Active)
                {
                    return m_Ball;
                }
                return null;
            }
        }

        /// <summary>
        /// Starts a round: the ball speed goes back to 3, and the ball is recentered at rest and
        /// then activated, which stamps its spawn time. Both paddles are reset and each is credited
        /// with a RoundsPlayed. Both the current and best round times are zeroed.
        /// </summary>
        public void SpawnBall()
        {
            try
            {
                mBallSpeed = 3;
                int launchAngle = Shared.mRandom.Next(245, 295);
                m_Ball.ReCenterBall();

                m_Ball.Activate();
                Game1.mVariables.Paddle_Left.ResetPlayer();
                Game1.mVariables.Paddle_Right.ResetPlayer();
                Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed]++;
                Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.RoundsPlayed]++;
                Ball.mRoundTime_ThisRound = 0;
                Ball.mRoundTime_PersonalBest = 0;
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }
    }
}
