using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// The queue's timing: each unit, repeats, sequential entries and pauses. A queue of the test's
    /// own is run on the game's thread (QueueManager reads the game's pause state) at chosen times.
    /// </summary>
    [Collection("Game")]
    public class QueueRuleTests
    {
        private const Enums.GameQueueTarget Target = Enums.GameQueueTarget.HaltButtonInput;
        private static readonly TimeSpan T0 = TimeSpan.FromMinutes(10);
        private readonly GameFixture mGame;
        public QueueRuleTests(GameFixture game) { mGame = game; }

        private static GameTime At(int milliseconds)
        {
            return new GameTime(T0 + TimeSpan.FromMilliseconds(milliseconds), TimeSpan.FromMilliseconds(16));
        }

        /// <summary>Updates the queue at each time (ms after T0); whether each target is still pending after each.</summary>
        private static string Pending(QueueManager queues, int[] times, params Enums.GameQueueTarget[] targets)
        {
            return string.Join(" ", times.Select(ms =>
            {
                queues.Update(Game1.mVariables.mGame, At(ms));
                return string.Concat(targets.Select(t => queues.QueueExists(t) ? "1" : "0"));
            }));
        }

        [Theory]
        [InlineData(Shared.Interval.Minutes, 1, 59999, 60000)]
        [InlineData(Shared.Interval.Seconds, 2, 1999, 2000)]
        [InlineData(Shared.Interval.Milliseconds, 250, 249, 250)]
        [InlineData(Shared.Interval.ByUpdates, 3, 0, 0)]
        public void AnEntryIsDueOnceItsDurationHasPassedInItsUnit(Shared.Interval unit, int duration, int before, int due)
        {
            QueueManager queues = new QueueManager(2);
            queues.Add(Target, T0, unit, duration);
            // By updates, the third Update is due whatever the time.
            Assert.Equal("1 1 0", mGame.Get(() => Pending(queues, new[] { before, before, due }, Target)));
        }

        [Fact]
        public void ARepeatRestartsFromTheTimeItWasDue()
        {
            QueueManager queues = new QueueManager(2);
            queues.Add(Target, T0, Shared.Interval.Milliseconds, 100, 2);
            Assert.Equal("1 1 0", mGame.Get(() => Pending(queues, new[] { 100, 199, 200 }, Target)));
        }

        [Fact]
        public void ASequentialEntryWaitsForTheOneBeforeItThenTakesItsFullTime()
        {
            QueueManager queues = new QueueManager(4);
            queues.AddSequential(Enums.GameQueueTarget.ShowRoundTime, T0, Shared.Interval.ByUpdates, 2, 1);
            queues.AddSequential(Target, T0, Shared.Interval.Milliseconds, 100, 1);
            // The first entry lasts two updates; the next entry's 100 ms start after that.
            Assert.Equal("11 01 01 01 00", mGame.Get(() => Pending(queues, new[] { 0, 0, 50, 149, 150 }, Enums.GameQueueTarget.ShowRoundTime, Target)));
        }

        [Fact]
        public void ASequentialEntryAlsoWaitsForAnEntryRunningInALaterSlot()
        {
            QueueManager queues = new QueueManager(2);
            queues.Add(Enums.GameQueueTarget.BounceTop, T0, Shared.Interval.ByUpdates, 1);
            queues.AddSequential(Enums.GameQueueTarget.ShowRoundTime, T0, Shared.Interval.Milliseconds, 100, 1);
            // The first slot is over after one update and is free again; the sequential entry in the
            // second slot then runs, and the next sequential entry gets the first slot.
            string result = mGame.Get(() =>
            {
                string first = Pending(queues, new[] { 0, 0 }, Enums.GameQueueTarget.BounceTop, Enums.GameQueueTarget.ShowRoundTime);
                queues.AddSequential(Target, T0, Shared.Interval.Milliseconds, 100, 1);
                return first + " / " + Pending(queues, new[] { 50, 100, 150, 249, 250 }, Enums.GameQueueTarget.ShowRoundTime, Target);
            });
            // The later entry starts only once the running one is over, and takes its full 100 ms.
            Assert.Equal("01 01 / 11 01 01 01 00", result);
        }

        [Fact]
        public void APauseHoldsTheEntryAndItsCountdownForThePausedSpan()
        {
            var result = mGame.Get(() =>
            {
                bool paused = Variables.mPaused;
                TimeSpan pauseTime = Game1.mVariables.mPauseTime, roundTime = Game1.mVariables.mRoundTime;
                try
                {
                    QueueManager queues = new QueueManager(2);
                    queues.Add(Target, T0, Shared.Interval.Seconds, 6);
                    int left = queues.GetQueue(Target).TimeRemaining(At(1500).TotalGameTime, Shared.Interval.Milliseconds);
                    int leftSeconds = queues.GetQueue(Target).TimeRemaining(At(1500).TotalGameTime, Shared.Interval.Seconds);
                    // Paused at 1.5 s for 4 s.
                    Variables.mPaused = true;
                    Game1.mVariables.mPauseTime = At(1500).TotalGameTime;
                    int leftWhilePaused = queues.GetQueue(Target).TimeRemaining(At(5500).TotalGameTime, Shared.Interval.Milliseconds);
                    string whilePaused = Pending(queues, new[] { 5000 }, Target);
                    Variables.mPaused = false;
                    return Tuple.Create(left, leftSeconds, leftWhilePaused, whilePaused + " " + Pending(queues, new[] { 5500, 9999, 10000 }, Target));
                }
                finally
                {
                    Variables.mPaused = paused;
                    Game1.mVariables.mPauseTime = pauseTime;
                    Game1.mVariables.mRoundTime = roundTime;
                }
            });
            Assert.Equal(Tuple.Create(4500, 4, 4500, "1 1 1 0"), result);
        }
    }
}
