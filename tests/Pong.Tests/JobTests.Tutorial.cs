using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pong.Tests
{
    public partial class JobTests
    {
        private Enums.TutorialStep Tutorial_CurrentStep { get { return mGame.Get(() => Menus.mTutorialStep_SelectedItem); } }

        /// <summary>
        /// Tutorial: pad One takes Blue in the sides menu, starts, readies in the lobby, goes through
        /// every step with A (doing the task a step asks for), replays with A, and exits with B.
        /// </summary>
        [Fact]
        public void J08_TutorialGoesThroughItsStepsWithAThenReplaysAndExits()
        {
            Choose(() => Menus.mMainMenu_SelectedItem == Enums.MainMenu.Tutorial);
            Assert.Equal(Enums.GameState.SidesMenu, State);
            mGame.Press(Keys.Left);
            mGame.Press(Keys.P);
            Assert.True(mGame.Until(() => Game1.mNetworkHelper.NetworkSession != null && !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput)));
            mGame.Press(Keys.Enter);
            Assert.True(mGame.Until(() => Menus.mTutorialStep_SelectedItem == Enums.TutorialStep.Welcome));
            // Start pauses the tutorial behind its pause menu; B resumes it.
            PressSettled(Keys.P);
            Assert.True(mGame.Get(() => Variables.mShowPauseMenu && Variables.mPaused));
            mGame.Press(Keys.Back);
            Assert.False(mGame.Get(() => Variables.mShowPauseMenu || Variables.mPaused));

            Tutorial_RunSteps();
            mGame.Press(Keys.Enter);
            Assert.Equal(Enums.TutorialStep.Welcome, Tutorial_CurrentStep);
            Assert.Equal(Color.White, mGame.Get(() => Game1.mVariables.mBorderColor_Top));

            Tutorial_RunSteps();
            mGame.Press(Keys.Back);
            Assert.True(mGame.Until(() => Game1.mVariables.mGameState == Enums.GameState.SidesMenu && Game1.mNetworkHelper.NetworkSession == null
                && !Game1.mQueueManager.QueueExists(Enums.GameQueueTarget.HaltButtonInput)));
            mGame.Press(Keys.Back);
            Assert.Equal(Enums.GameState.MainMenu, State);
        }

        /// <summary>From Welcome to Finished, one step per A; a step with a task waits for it to be done.</summary>
        private void Tutorial_RunSteps()
        {
            for (Enums.TutorialStep step = Enums.TutorialStep.Welcome; step < Enums.TutorialStep.Finished; step++)
            {
                Assert.Equal(step, Tutorial_CurrentStep);
                if (mGame.Get(() => Menus.mCheckTutorialTask))
                {
                    // Up and down to the edges; level with the serve to deflect it; the cannons aimed
                    // with the right stick from the paddle's height down to the ball; the blaster
                    // fired once the paddle is level with the ball.
                    if (step == Enums.TutorialStep.PaddleMovement_MoveUp) { mGame.Hold(Keys.Up); }
                    if (step == Enums.TutorialStep.PaddleMovement_MoveDown) { mGame.Hold(Keys.Down); }
                    for (int i = 0; i < 10 && mGame.Get(() => Menus.mCheckTutorialTask); i++)
                    {
                        if (step == Enums.TutorialStep.PaddleMovement_Deflect || step == Enums.TutorialStep.FiringBlaster) { Tutorial_LevelPaddleWithBall(); }
                        if (step == Enums.TutorialStep.FiringDualCannons)
                        {
                            float below = mGame.Get(() => Tutorial_BallBelowPaddle());
                            Keys aim = below > 0 ? Keys.K : Keys.I;
                            mGame.Hold(aim);
                            mGame.WaitFrames((int)System.Math.Abs(below) / 8);
                            mGame.Hold(aim, Keys.RightShift);
                            mGame.WaitFrames(2);
                            mGame.Hold();
                        }
                        if (step == Enums.TutorialStep.FiringBlaster) { mGame.Press(Keys.RightControl); }
                        mGame.Until(() => !Menus.mCheckTutorialTask, 1);
                    }
                    mGame.Hold();
                    Assert.False(mGame.Get(() => Menus.mCheckTutorialTask));
                }
                mGame.Press(Keys.Enter);
            }
            Assert.Equal(Enums.TutorialStep.Finished, Tutorial_CurrentStep);
        }

        /// <summary>Moves the paddle with the left stick until it is level with the ball.</summary>
        private void Tutorial_LevelPaddleWithBall()
        {
            float below = mGame.Get(() => Tutorial_BallBelowPaddle());
            if (System.Math.Abs(below) <= 12) { return; }
            mGame.Hold(below > 0 ? Keys.Down : Keys.Up);
            Assert.True(mGame.Until(() => Tutorial_BallBelowPaddle() * System.Math.Sign(below) <= 8));
            mGame.Hold();
        }

        private static float Tutorial_BallBelowPaddle()
        {
            return Game1.mVariables.mBallManager.m_Ball.Center_Polar.Y - Game1.mVariables.Paddle_Left.Center_Polar.Y;
        }
    }
}
