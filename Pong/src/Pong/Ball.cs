/*
 * Moves the single game ball, bounces it off the top and bottom walls and off both paddles, and
 * detects goals when it passes beyond either side of the safe area. Update moves the ball only
 * while it is on screen and then calls Bounce. Bounce checks goals first and then reacts to at
 * most one of top wall, bottom wall, left paddle or right paddle per frame. Weapon hits arrive
 * through HandleCollision, which replaces the velocity outright. Sound, particles and points are
 * handled by the BallManager in Game1.mVariables, and in networked sessions hits and goals are
 * sent as reliable in-order messages by the peer that owns the paddle involved.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedCode;

namespace Pong
{
    public class Ball : SpriteBase
    {
        /// <summary>
        /// Side whose paddle last touched the ball; Activate and BallManager.ResetSpriteState set
        /// it to None. Wall bounces use it to pick the border color, the paddle that gets the
        /// deflection stat and the paddle that gets wall points.
        /// </summary>
        public Enums.ScreenSide m_LastHitBy;
        /// <summary>
        /// Set on a paddle hit and cleared only on a frame in which neither wall nor paddle is hit.
        /// While it is set, CollidingWithPaddle returns false, so one continuous contact counts as
        /// one hit.
        /// </summary>
        public bool m_CollisionDetected;
        /// <summary>
        /// Game time at the last Activate; CurrentSpeed measures from it.
        /// </summary>
        public System.TimeSpan m_spawned = System.TimeSpan.Zero;
        /// <summary>
        /// Length of the rumble that BallManager.PlayerCollision queues on a local player's
        /// controller after a paddle hit.
        /// </summary>
        public static int rumbleMilliseconds = 300;
        public Vector3 m_velocity_cartesian_lastSent;
        /// <summary>
        /// Scale applied to a weapon's velocity when it hits the ball; a weapon moving at (200, 0,
        /// 0) leaves the ball at (11, 0, 0).
        /// </summary>
        public static float mImpactForce = 0.055f;
        /// <summary>
        /// Margin used two ways: a goal needs the ball 20 units past the safe area's left or right
        /// edge, while a wall bounce fires 20 units inside the top or bottom of the sprite bounds.
        /// </summary>
        public static int mBoundsPadding = 20;
        /// <summary>
        /// Round time stored by GoalScored; SpawnBall resets this and the personal best to 0 at
        /// each new round.
        /// </summary>
        public static int mRoundTime_ThisRound = 0;
        public static int mRoundTime_PersonalBest = 0;

        public Ball(SpriteSettings settings, SpriteManagerBase manager) : base(settings, manager)
        {
        }

        public float CurrentSpeed
        {
            get
            {
                // Starts at 15 and grows by 0.001 per unit that Shared.SubtractTime reports since
                // m_spawned; a result of 5000 gives 20.
                return (15 + Shared.SubtractTime(m_spawned) * .001f);
            }
        }

        public override void Activate()
        {
            try
            {
                // The spawn time is stamped before base activation so CurrentSpeed counts from
                // this spawn.
                m_spawned = Shared.mGameTime.TotalGameTime;
                m_LastHitBy = Enums.ScreenSide.None; // for track point and spawning in and hitting the wall
                base.Activate();
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Tells the other peer about a weapon hit, carrying the ball's new position and velocity.
        /// It sends only when the paddle has a signed-in gamer. The host posts to ServerMessages
        /// and a client to ClientMessages, with 0 as the client call's second argument.
        /// </summary>
        private void SendBallImpact(Paddle paddle)
        {
            try
            {
                if (paddle.SignedInGamer != null)
                {
                    if (Game1.mNetworkHelper.NetworkSession.IsHost)
                    {
                        Game1.mNetworkHelper.ServerMessages.Add(
                            NetworkMessage.MessageType.BallImpact,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            m_position_cartesian, m_velocity_cartesian);
                    }
                    else
                    {
                        Game1.mNetworkHelper.ClientMessages.Add(
                            NetworkMessage.MessageType.BallImpact, 0,
                            Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                            m_position_cartesian, m_velocity_cartesian);
                    }
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Only weapon sprites change the ball, and any other collision is ignored. A blaster also
        /// triggers the spike sound before the hit is resolved.
        /// </summary>
        public override void HandleCollision(SpriteBase collidedSprite, SpriteType collidesWith)
        {
            try
            {
                // weapon handling
                if (collidedSprite.m_SpriteSettings.m_isWeapon)
                {
                    // blaster
                    if (collidedSprite.m_SpriteSettings.m_name == "Blaster")
                    {
                        // play blaster sound
                        Game1.mVariables.mBallManager.BallSpiked();
                    }

                    // The weapon's own manager, found by its index in the collision manager, links
                    // the shot back to the paddle that fired it. A manager that is not a
                    // WeaponManager leaves the ball untouched.
                    SpriteManagerBase weaponSpriteManagerBase = Shared.mCollisionManager.GetSpriteManagerBase(collidedSprite.m_AllSpriteManagerBaseIndex);
                    if ((weaponSpriteManagerBase != null) && (weaponSpriteManagerBase as Weapons.WeaponManager) != null)
                    {
                        Paddle collidedPaddle = (weaponSpriteManagerBase as Weapons.WeaponManager).m_WeaponOwner as Paddle;
                        // The hitting paddle is credited with ShotsHit and becomes m_LastHitBy,
                        // whether or not the velocity below is applied.
                        collidedPaddle.m_Stats_Player[(int)Enums.PlayerStats.ShotsHit]++;
                        m_LastHitBy = collidedPaddle.m_side;

                        // Velocity is applied and sent only for a CPU paddle (no m_player) or a
                        // local signed-in one; a remote player's hit arrives as a BallImpact
                        // message instead, so it is not applied twice.
                        if (collidedPaddle.m_player == null || collidedPaddle.SignedInGamer != null)
                        {
                            // Replaces rather than adds to the ball's velocity, so a hit ball
                            // takes the shot's direction whatever it was doing before.
                            m_velocity_cartesian = collidedSprite.m_velocity_cartesian * mImpactForce;
                            SendBallImpact(collidedPaddle);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Advances the ball one frame at Variables.BallSpeed and runs Bounce while the ball is
        /// active. The result is Bounce's, which is always 0, or 0 when the ball is skipped or an
        /// exception is logged.
        /// </summary>
        public int Update(System.TimeSpan elapsedTime, GameTime gameTime, PegManager pegManager)
        {
            try
            {
                float speed = Variables.BallSpeed;

                if (elapsedTime.Seconds <= gameTime.TotalGameTime.Seconds + 0.1f)
                {
                    // Movement happens only while the ball is inside the screen bounds. Bounce
                    // below still runs for an active ball outside them, so the goal and wall
                    // checks go on after the ball stops moving.
                    if (IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian))
                    {
                        base.Update(elapsedTime, speed);
                    }

                    if (m_SpriteState == SpriteState.Active)
                        return Bounce(elapsedTime, speed);
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
            return 0;
        }

        /// <summary>
        /// Ends a round against the side that was scored on. Outside the tutorial it deactivates
        /// the ball, lets BallManager award the opposite paddle, queues the round-time display and
        /// the end of round, updates both paddles' round-time stats and keeps roundTime. In every
        /// mode it then recenters the ball at rest.
        /// </summary>
        public void GoalScored(Enums.ScreenSide scoreeSide, int roundTime)
        {
            try
            {
                if (Menus.mMainMenu_SelectedItem != Enums.MainMenu.Tutorial) // tutorial won't require packet update
                {
                    // reset ball
                    DeactivateSpriteBase(false);

                    // goal parameters
                    Game1.mVariables.mBallManager.PlayerScored(scoreeSide);
                    // The queue is reset before the two entries are added, ShowRoundTime first and
                    // EndRound second, both through AddSequential.
                    Game1.mQueueManager.Reset();

                    Game1.mQueueManager.AddSequential(Enums.GameQueueTarget.ShowRoundTime, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 2, 1);
                    // Both paddles get the same round time and scored-on side.
                    Game1.mVariables.Paddle_Left.PlayerStats_UpdateRoundTime(roundTime, scoreeSide);
                    Game1.mVariables.Paddle_Right.PlayerStats_UpdateRoundTime(roundTime, scoreeSide);

                    Game1.mQueueManager.AddSequential(Enums.GameQueueTarget.EndRound, Shared.mGameTime.TotalGameTime, Shared.Interval.ByUpdates, 50, 1);
                    mRoundTime_ThisRound = roundTime;
                }
                ReCenterBall();
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Puts the ball at rest: velocity becomes zero, X becomes minus half the polar rectangle's
        /// width, and Y becomes half its height less 30. A 40 by 40 rectangle gives (-20, -10, 0).
        /// </summary>
        public void ReCenterBall()
        {
            try
            {
                m_velocity_cartesian = Vector3.Zero;
                m_position_cartesian = new Vector3(-PositionRect_Polar.Width * 0.5f, (PositionRect_Polar.Height * 0.5f) - 30, 0);

                // In the tutorial, recentering clears the pending task check flag.
                if ((Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial) && (Menus.mCheckTutorialTask == true))
                {
                    Menus.mCheckTutorialTask = false;
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
        }

        /// <summary>
        /// Decides whether the ball hits the given paddle this frame. A ball already in contact, or
        /// moving away from the paddle (positive X for the left one, negative X for the right),
        /// never counts. Otherwise it hits if its rectangle tests as inside the paddle's. It also
        /// hits if its center is within the paddle's vertical span both now and at the next
        /// position while crossing the paddle's Left edge (Right edge for the right paddle) between
        /// them, which catches a fast ball that would skip past in one step.
        /// </summary>
        private bool CollidingWithPaddle(Rectangle nextPositionRect, Paddle paddle)
        {
            try
            {
                if (paddle.m_side == Enums.ScreenSide.Left)
                {
                    if (m_velocity_cartesian.X > 0 || m_CollisionDetected)
                        return false;

                    // The inside test reads Paddle_Left from Game1.mVariables rather than the
                    // paddle argument; the two match when Bounce passes Paddle_Left.
                    if (Shared.IsRectangleInRectangle(PositionRect_Polar, Game1.mVariables.Paddle_Left.PositionAdjusted_RectanglePolar))
                    {
                        return true;
                    }

                    // Example for a left paddle with Left at 100 and a span of 200 to 300: a
                    // center at (104, 250) now and (96, 250) next frame crosses the edge and
                    // counts.
                    if (Center_Polar.X > paddle.PositionAdjusted_RectanglePolar.Left &&
                        Center_Polar.Y <= paddle.PositionAdjusted_RectanglePolar.Bottom &&
                        Center_Polar.Y >= paddle.PositionAdjusted_RectanglePolar.Top &&
                        nextPositionRect.Center.X < paddle.PositionAdjusted_RectanglePolar.Left &&
                        nextPositionRect.Center.Y <= paddle.PositionAdjusted_RectanglePolar.Bottom &&
                        nextPositionRect.Center.Y >= paddle.PositionAdjusted_RectanglePolar.Top)
                    {
                        return true;
                    }
                }
                else if (paddle.m_side == Enums.ScreenSide.Right)
                {
                    if (m_velocity_cartesian.X < 0 || m_CollisionDetected)
                        return false;

                    if (Shared.IsRectangleInRectangle(PositionRect_Polar, Game1.mVariables.Paddle_Right.PositionAdjusted_RectanglePolar))
                    {
                        return true;
                    }

                    if (Center_Polar.X < paddle.PositionAdjusted_RectanglePolar.Right &&
                        Center_Polar.Y <= paddle.PositionAdjusted_RectanglePolar.Bottom &&
                        Center_Polar.Y >= paddle.PositionAdjusted_RectanglePolar.Top &&
                        nextPositionRect.Center.X > paddle.PositionAdjusted_RectanglePolar.Right &&
                        nextPositionRect.Center.Y <= paddle.PositionAdjusted_RectanglePolar.Bottom &&
                        nextPositionRect.Center.Y >= paddle.PositionAdjusted_RectanglePolar.Top)
                    {
                        return true;
                    }
                }
                else
                {
                    // A paddle with no side is logged by the catch below and treated as no
                    // collision.
                    throw new Exception("Paddle does not have assigned side");
                }
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
            return false;
        }

        /// <summary>
        /// Runs every frame for an active ball. Goals are checked first on their own. The wall and
        /// paddle checks after them form one chain, so at most one of top wall, bottom wall, left
        /// paddle or right paddle reacts per frame, in that order, and a frame with none of them
        /// clears m_CollisionDetected. The score returned is never changed from 0.
        /// </summary>
        public int Bounce(System.TimeSpan elapsedTime, float speed)
        {
            try
            {
                int score = 0;
                // Scale on the stick's Y that is added to the ball's Y velocity on a paddle hit; a
                // stick held fully up (1.0) adds 10.
                int bounceAdjustment = 10;

                // Walls and paddles are tested against where the ball will be after this step, so
                // it turns before crossing them.
                Rectangle nextPositionRect = GetNextPositionRect_Polar(speed);

                // Left goal: for a safe-area Left of -600 the ball must be below -620. In a
                // networked game nothing here moves the ball, so the test holds again on the next
                // frame while it stays out.
                if (m_position_cartesian.X < (Shared.mBounds3D_SafeArea_Cartesian.Left - mBoundsPadding))
                {
                    int roundTime = Shared.SubtractTime(Game1.mRoundStartTime);
                    // A local session, or one with no remote gamers, applies the goal at once.
                    // Otherwise only the peer whose left paddle has a signed-in gamer reports it
                    // as a PlayerScored message, and GoalScored is not called here.
                    if (Game1.mNetworkHelper.NetworkSession.SessionType == Microsoft.Xna.Framework.Net.NetworkSessionType.Local || Game1.mNetworkHelper.NetworkSession.RemoteGamers.Count <= 0) // Local Single / Two Player
                    {
                        GoalScored(Enums.ScreenSide.Left, roundTime);
                    }
                    else
                    {
                        if (Game1.mVariables.Paddle_Left.SignedInGamer != null)
                        {
                            if (Game1.mNetworkHelper.NetworkSession.IsHost)
                            {
                                Game1.mNetworkHelper.ServerMessages.Add(
                                NetworkMessage.MessageType.PlayerScored,
                                Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                                Enums.ScreenSide.Left, roundTime);
                            }
                            else
                            {
                                // A client's message carries the Id of its first local gamer.
                                Game1.mNetworkHelper.ClientMessages.Add(
                                    NetworkMessage.MessageType.PlayerScored, Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Id,
                                    Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                    Enums.ScreenSide.Left, roundTime);
                            }
                        }
                    }
                }
                else if (m_position_cartesian.X > Shared.mBounds3D_SafeArea_Cartesian.Right + mBoundsPadding)
                {
                    // Mirrors the left-goal branch for the right side, with the right paddle's
                    // gamer deciding which peer reports.
                    int roundTime = Shared.SubtractTime(Game1.mRoundStartTime);
                    if (Game1.mNetworkHelper.NetworkSession.SessionType == Microsoft.Xna.Framework.Net.NetworkSessionType.Local || Game1.mNetworkHelper.NetworkSession.RemoteGamers.Count <= 0) // Local Single / Two Player
                    {
                        GoalScored(Enums.ScreenSide.Right, roundTime);
                    }
                    else
                    {
                        if (Game1.mVariables.Paddle_Right.SignedInGamer != null)
                        {
                            if (Game1.mNetworkHelper.NetworkSession.IsHost)
                            {
                                Game1.mNetworkHelper.ServerMessages.Add(
                                NetworkMessage.MessageType.PlayerScored,
                                Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                                Enums.ScreenSide.Right, roundTime);
                            }
                            else
                            {
                                Game1.mNetworkHelper.ClientMessages.Add(
                                    NetworkMessage.MessageType.PlayerScored, Game1.mNetworkHelper.NetworkSession.LocalGamers[0].Id,
                                    Microsoft.Xna.Framework.Net.SendDataOptions.ReliableInOrder,
                                    Enums.ScreenSide.Right, roundTime);
                            }
                        }
                    }
                }

                // Top wall: a next rectangle whose top is within 20 of the sprite bounds' top
                // flips Y and queues the BounceTop effect for 100 updates. BallManager then plays
                // the wall feedback.
                if (nextPositionRect.Top <= Game1.mVariables.mSpriteBounds.Top + mBoundsPadding)
                {
                    m_velocity_cartesian.Y *= -1; //invert direction
                    Game1.mQueueManager.Add(Enums.GameQueueTarget.BounceTop, Shared.mGameTime.TotalGameTime, Shared.Interval.ByUpdates, 100, 1);
                    Game1.mVariables.mBallManager.WallCollision();
                    // Blue for left and red for right; a ball last hit by None shows red and
                    // credits no paddle.
                    Game1.mVariables.mBorderColor_Top = (m_LastHitBy == Enums.ScreenSide.Left ? Color.Blue : Color.Red);
                    if (m_LastHitBy == Enums.ScreenSide.Left) 
                    {
                        Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.Deflections] += 1;
                    }
                    else if (m_LastHitBy == Enums.ScreenSide.Right)
                    {
                        Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.Deflections] += 1;
                    }
                }
                else if (nextPositionRect.Bottom >= Game1.mVariables.mSpriteBounds.Bottom - mBoundsPadding)
                {
                    // The bottom wall mirrors the top one, using BounceBottom and the bottom
                    // border color.
                    m_velocity_cartesian.Y *= -1; //invert direction
                    Game1.mQueueManager.Add(Enums.GameQueueTarget.BounceBottom, Shared.mGameTime.TotalGameTime, Shared.Interval.ByUpdates, 100, 1);
                    Game1.mVariables.mBallManager.WallCollision();
                    Game1.mVariables.mBorderColor_Bottom = (m_LastHitBy == Enums.ScreenSide.Left ? Color.Blue : Color.Red);
                    if (m_LastHitBy == Enums.ScreenSide.Left)
                    {
                        Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.Deflections] += 1;
                    }
                    else if (m_LastHitBy == Enums.ScreenSide.Right)
                    {
                        Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.Deflections] += 1;
                    }
                }
                else if (CollidingWithPaddle(nextPositionRect, Game1.mVariables.Paddle_Left))
                {
                    // A paddle hit reacts only on the first impact or after CollisionDelay has
                    // passed since m_LastImpact. Within the delay nothing changes,
                    // m_CollisionDetected included.
                    if (m_LastImpact == System.TimeSpan.Zero ||
                        Shared.SubtractTime(Shared.mGameTime.TotalGameTime, m_LastImpact) > Shared.mCollisionManager.CollisionDelay)
                    {
                        // Flipping X sends the ball back. The Y adjustment below applies only when
                        // a player drives the paddle, so a CPU paddle returns the ball at its
                        // incoming angle.
                        m_velocity_cartesian.X *= -1; //invert direction
                        // add bonus value of paddle's last movement
                        if (Game1.mVariables.Paddle_Left.m_player != null)
                        {
                            m_velocity_cartesian.Y += Game1.mVariables.Paddle_Left.m_player.m_ControllerState.CurrentState.ThumbSticks.Left.Y * bounceAdjustment;
                        }
                        m_LastHitBy = Enums.ScreenSide.Left;
                        m_CollisionDetected = true;

                        // This paddle hit adds to the Deflections stat, the same stat that wall
                        // bounces use.
                        Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.Deflections]++;

                        // Steps the ball until it leaves the paddle so it is not caught inside on
                        // the next frame; a ball at rest is not stepped, as it would never leave.
                        while (m_velocity_cartesian != Vector3.Zero && Shared.IsRectangleInRectangle(PositionRect_Polar, Game1.mVariables.Paddle_Left.PositionAdjusted_RectanglePolar))
                        {
                            UpdateCartesianPosition(elapsedTime, speed);
                        }

                        // Sound, points, rumble and the SendPlayerCollision message run only for a
                        // CPU paddle or a locally signed-in one.
                        if (Game1.mVariables.Paddle_Left.m_player == null || Game1.mVariables.Paddle_Left.SignedInGamer != null)
                        {
                            Game1.mVariables.mBallManager.PlayerCollision(Enums.ScreenSide.Left, true);
                        }
                    }
                }
                else if (CollidingWithPaddle(nextPositionRect, Game1.mVariables.Paddle_Right))
                {
                    // Same hit handling as for the left paddle, applied to the right one.
                    if (m_LastImpact == System.TimeSpan.Zero ||
                        Shared.SubtractTime(Shared.mGameTime.TotalGameTime, m_LastImpact) > Shared.mCollisionManager.CollisionDelay)
                    {
                        m_velocity_cartesian.X *= -1; //invert direction
                        // add bonus value of paddle's last movement
                        if (Game1.mVariables.Paddle_Right.m_player != null)
                        {
                            m_velocity_cartesian.Y += Game1.mVariables.Paddle_Right.m_player.m_ControllerState.CurrentState.ThumbSticks.Left.Y * bounceAdjustment;
                        }
                        m_LastHitBy = Enums.ScreenSide.Right;
                        m_CollisionDetected = true;

                        Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.Deflections]++;
                        // Same step-out loop as for the left paddle.
                        while (m_velocity_cartesian != Vector3.Zero && Shared.IsRectangleInRectangle(PositionRect_Polar, Game1.mVariables.Paddle_Right.PositionAdjusted_RectanglePolar))
                        {
                            UpdateCartesianPosition(elapsedTime, speed);
                        }

                        if (Game1.mVariables.Paddle_Right.m_player == null || Game1.mVariables.Paddle_Right.SignedInGamer != null)
                        {
                            Game1.mVariables.mBallManager.PlayerCollision(Enums.ScreenSide.Right, true);
                        }
                    }
                }
                else
                {
                    // With no wall or paddle this frame the contact ends, so the next paddle touch
                    // can count again.
                    m_CollisionDetected = false;
                }
                return score;
            }
            catch (Exception exception)
            {
                Error.Write_Ex(exception);
            }
            return 0;
        }
    }
}
