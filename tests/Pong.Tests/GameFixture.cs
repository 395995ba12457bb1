using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Pong;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("Pong.Tests.ByNameOrderer", "Pong.Tests")]

namespace Pong.Tests
{
    /// <summary>
    /// Runs the real Game1 (one per test run: the game keeps its state in statics) on its own
    /// thread with its own loop, and lets a test run code between frames and hold pad keys.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public readonly string DataFolder;
        public Game1 Game;
        private readonly Thread mThread;
        private readonly ConcurrentQueue<Action> mActions = new ConcurrentQueue<Action>();
        private long mFrames;
        private volatile Keys[] mKeys = new Keys[0];
        /// <summary>Each game state the game has been in, in order, from its first frame.</summary>
        public readonly System.Collections.Generic.List<Enums.GameState> States = new System.Collections.Generic.List<Enums.GameState>();

        public GameFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "pong-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            VirtualGamePads.KeyboardSource = () => new KeyboardState(mKeys);
            ManualResetEventSlim created = new ManualResetEventSlim();
            mThread = new Thread(() =>
            {
                Game = new Game1();
                Game.Components.Add(new Driver(Game, this));
                created.Set();
                Game.Run();
            });
            mThread.IsBackground = true;
            mThread.Start();
            created.Wait();
            WaitFrames(3);
        }

        private sealed class Driver : GameComponent
        {
            private readonly GameFixture mFixture;
            public Driver(Game game, GameFixture fixture) : base(game) { mFixture = fixture; }
            public override void Update(GameTime gameTime)
            {
                Action action;
                if (mFixture.States.Count == 0 || mFixture.States[mFixture.States.Count - 1] != Game1.mVariables.mGameState)
                {
                    lock (mFixture.States) { mFixture.States.Add(Game1.mVariables.mGameState); }
                }
                while (mFixture.mActions.TryDequeue(out action)) { action(); }
                Interlocked.Increment(ref mFixture.mFrames);
            }
        }

        /// <summary>Runs the function on the game's thread after the next frame's update.</summary>
        public T Get<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            mActions.Enqueue(() =>
            {
                try { result = function(); } catch (Exception ex) { error = ex; }
                done.Set();
            });
            if (!done.Wait(TimeSpan.FromSeconds(30))) { throw new TimeoutException("the game loop stopped"); }
            if (error != null) { throw new Exception("on the game thread", error); }
            return result;
        }

        public void Do(Action action) { Get(() => { action(); return 0; }); }

        public void WaitFrames(int count)
        {
            long end = Interlocked.Read(ref mFrames) + count;
            DateTime limit = DateTime.UtcNow.AddSeconds(30);
            while (Interlocked.Read(ref mFrames) < end)
            {
                if (DateTime.UtcNow > limit) { throw new TimeoutException("the game loop stopped"); }
                Thread.Sleep(5);
            }
        }

        /// <summary>Waits until the condition, read on the game's thread, holds; false after the time.</summary>
        public bool Until(Func<bool> condition, double seconds = 15)
        {
            DateTime limit = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < limit)
            {
                if (Get(condition)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// From pads at rest, holds the keys of the pads' key table (see VirtualGamePads) until the
        /// game's pads show them, then releases them. (A slow machine runs several updates per pad
        /// poll, so a count of frames can miss a press.)
        /// </summary>
        public void Press(params Keys[] keys)
        {
            Hold();
            Assert.True(Until(PadsAtRest, 5));
            Hold(keys);
            Assert.True(Until(() => !PadsAtRest(), 5));
            Hold();
            Assert.True(Until(PadsAtRest, 5));
        }

        public static bool PadsAtRest()
        {
            return AtRest(GamePad.GetState(PlayerIndex.One)) && AtRest(GamePad.GetState(PlayerIndex.Two));
        }

        private static bool AtRest(GamePadState s)
        {
            return s.Buttons == new GamePadButtons() && s.DPad == new GamePadDPad() && s.ThumbSticks == new GamePadThumbSticks() && s.Triggers == new GamePadTriggers();
        }

        public void Hold(params Keys[] keys) { mKeys = keys; }

        public void Dispose()
        {
            try { Do(() => Game.Exit()); } catch (TimeoutException) { }
            mThread.Join(TimeSpan.FromSeconds(10));
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>Runs a class's tests in the order of their names, as a player goes through the game.</summary>
    public class ByNameOrderer : Xunit.Sdk.ITestCaseOrderer
    {
        public System.Collections.Generic.IEnumerable<TTestCase> OrderTestCases<TTestCase>(System.Collections.Generic.IEnumerable<TTestCase> testCases) where TTestCase : Xunit.Abstractions.ITestCase
        {
            return System.Linq.Enumerable.OrderBy(testCases, t => t.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }
}
