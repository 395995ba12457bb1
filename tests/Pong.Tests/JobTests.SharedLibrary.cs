/*
 * Drives shared-library classes directly and checks their results against worked numbers: a screen
 * fade's alphas, states and drawing, a repeating timer, waypoint steering and drawing, a pooled
 * set of sprite fragments, and a game base run in a separate process. Tests that replace Shared
 * statics (the game time or the collision manager) save them first and put them back in a finally
 * block, so the game and later tests keep their own. The fade and timer are driven by GameTime
 * values built with J13_At, so each call sees a known total time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using SharedCode.Waypoints;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// The shared library's parts the game does not call, each used as its own code means. They
    /// run on the game's thread (between frames) where they need its GraphicsDevice or statics.
    /// </summary>
    public partial class JobTests
    {
        /// <summary>
        /// Only the total time varies between calls; the elapsed part is a fixed 16 ms, so the fade
        /// and the timer see a clock that jumps straight to each chosen instant.
        /// </summary>
        private static GameTime J13_At(int milliseconds)
        {
            return new GameTime(TimeSpan.FromMilliseconds(milliseconds), TimeSpan.FromMilliseconds(16));
        }

        [Fact]
        public void J13_ScreenFadeFadesWaitsReportsItsStatesAndDrawsIntoItsTarget()
        {
            var result = mGame.Get(() =>
            {
                GraphicsDevice device = mGame.Game.GraphicsDevice;
                RenderTarget2D target = new RenderTarget2D(device, 4, 4, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                // All 16 pixels of the 4 x 4 target start white, so reading them back later shows
                // what drawing through the fade wrote over them.
                target.SetData(Enumerable.Repeat(Color.White, 16).ToArray());
                ScreenFade fade = new ScreenFade(target, 0, Color.Red);
                List<ScreenFade.FadeState> reported = new List<ScreenFade.FadeState>();
                // Only the new state is kept, so the list shows the order in which states were
                // reported.
                fade.FadeStateChanged += (sender, now, last, time) => reported.Add(now);
                List<int> alphas = new List<int>();

                // Traced against the expected alphas: at 50 ms less than one 100 ms step has
                // passed and alpha stays 0; at 100 ms one step of 120 gives 120; at 200 ms a
                // second step would give 240 but it is held at 200.
                fade.StartFadeIn(J13_At(0), 100, 0, 200, 120);
                foreach (int ms in new[] { 50, 100, 200, 300 }) { fade.Update(J13_At(ms)); alphas.Add(fade.CurrentAlpha); }
                fade.StartWait(J13_At(400), 300);
                // States are stored as ints in the same list as the alphas: still Waiting at 600
                // ms, Ended at 700 ms, which is 300 ms after the wait began at 400.
                foreach (int ms in new[] { 600, 700 }) { fade.Update(J13_At(ms)); alphas.Add((int)fade.CurrentState); }
                // Traced the same way: 100 ms after 800 alpha drops by 100 from 200 to 100; at
                // 1000 ms it would reach 0 but is held at 50, and it stays there.
                fade.StartFadeOut(J13_At(800), 100, 200, 50, 100);
                foreach (int ms in new[] { 900, 1000, 1100, 1200 }) { fade.Update(J13_At(ms)); alphas.Add(fade.CurrentAlpha); }

                fade.BeginDraw(device);
                // The bindings are read between BeginDraw and EndDraw to show that drawing goes
                // into the fade's target; the check after EndDraw expects no target bound.
                RenderTargetBinding[] drawingInto = device.GetRenderTargets();
                fade.EndDraw(device);
                Color[] pixels = new Color[16];
                // The assert expects every one of the 16 white pixels to read back black after the
                // draw.
                target.GetData(pixels);
                bool backToScreen = device.GetRenderTargets().Length == 0;
                // A wait of a minute or more ends too.
                ScreenFade minute = new ScreenFade(target, 0, Color.Red);
                minute.StartWait(J13_At(0), 60000);
                // 60500 ms is past the 60000 ms wait, so the state must already be Ended.
                minute.Update(J13_At(60500));
                // The assert below expects this to dispose the render target passed to the
                // constructor.
                fade.UnloadContent();
                return Tuple.Create(alphas, reported, fade.CurrentColor, drawingInto.Single().RenderTarget == target && backToScreen, pixels, target.IsDisposed, minute.CurrentState);
            });
            // Up by 120 each 100 ms, held at 200; the wait ends after its 300 ms; down by 100 to 50.
            Assert.Equal(new[] { 0, 120, 200, 200, (int)ScreenFade.FadeState.Waiting, (int)ScreenFade.FadeState.Ended, 100, 50, 50, 50 }, result.Item1);
            // Each new state is reported on the next Update; an end followed at once by a new start is not.
            Assert.Equal(new[] { ScreenFade.FadeState.FadingIn, ScreenFade.FadeState.Waiting, ScreenFade.FadeState.FadingOut, ScreenFade.FadeState.Ended }, result.Item2);
            // The fade's red at the last alpha of 50.
            Assert.Equal(new Color(255, 0, 0, 50), result.Item3);
            Assert.True(result.Item4);
            Assert.All(result.Item5, pixel => Assert.Equal(Color.Black, pixel));
            Assert.True(result.Item6);
            Assert.Equal(ScreenFade.FadeState.Ended, result.Item7);
        }

        [Fact]
        public void J13_AContinuousTimerFiresOncePerFuse()
        {
            string fired = mGame.Get(() =>
            {
                // Timer.Update reads Shared.mGameTime, which this test sets before each call, so
                // the game's value is kept here and restored in finally.
                GameTime gameTime = Shared.mGameTime;
                try
                {
                    SharedCode.Timer timer = new SharedCode.Timer(true);
                    timer.Start(TimeSpan.Zero, 100);
                    // Traced from a start at zero with a 100 ms fuse: 100 fires, 150 and 199 do
                    // not, 200 fires again, so each firing begins the next 100 ms fuse.
                    return string.Join(" ", new[] { 100, 150, 199, 200 }.Select(ms => { Shared.mGameTime = J13_At(ms); return timer.Update() ? 1 : 0; }));
                }
                finally { Shared.mGameTime = gameTime; }
            });
            Assert.Equal("1 0 0 1", fired);
        }

        [Fact]
        public void J13_WaypointManagerSteersItsSpriteThroughItsWaypointsAndDrawsThem()
        {
            var result = mGame.Get(() =>
            {
                SpriteSettings settings = new SpriteSettings(true);
                settings.m_velocityValue = 120;
                settings.m_WaypointListSettings = new WaypointListSettings { DestinationLimit = 4 };
                SpriteBase sprite = new SpriteBase(settings);
                sprite.LoadContent(null);
                // The sprite starts at (200, 200) in screen coordinates, the same space as the
                // enqueued waypoints and the pixels read back below.
                sprite.Position_Polar = new Vector2(200, 200);
                sprite.Activate();
                WaypointList list = sprite.m_WaypointManager.waypointList;
                sprite.m_WaypointManager.Enqueue(new Vector2(400, 200));
                sprite.m_WaypointManager.Enqueue(new Vector2(400, 400));

                GraphicsDevice device = mGame.Game.GraphicsDevice;
                RenderTarget2D target = new RenderTarget2D(device, 512, 512);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                Shared.mSpriteBatch.Begin();
                sprite.m_WaypointManager.Draw2DContent();
                Shared.mSpriteBatch.End();
                device.SetRenderTarget(null);
                Color[] marks = new Color[2];
                // (400, 200) is the first waypoint and must be drawn white; (300, 200), midway
                // along the path from the start, must stay black, so only the waypoints are marked
                // and not the path between them.
                target.GetData(0, new Rectangle(400, 200, 1, 1), marks, 0, 1);
                target.GetData(0, new Rectangle(300, 200, 1, 1), marks, 1, 1);
                target.Dispose();

                List<float> misses = new List<float>();
                double maxTurn = 0;
                // The 1200-update cap ends the loop if the waypoints are never reached; a drop in
                // the list's count marks a waypoint as reached.
                for (int i = 0; i < 1200 && list.Count > 0; i++)
                {
                    Vector2 next = list.Peek();
                    Vector2 before = sprite.Velocity_Polar;
                    int count = list.Count;
                    sprite.Update(Shared.mGameTime.ElapsedGameTime);
                    // The distance from the reached waypoint is recorded at the moment it leaves
                    // the list; each of the two must be under 4.
                    if (list.Count < count) { misses.Add(Vector2.Distance(sprite.Position_Polar, next)); }
                    else if (before != Vector2.Zero)
                    {
                        // The heading change is wrapped to the range -π to π, so a heading
                        // crossing ±π counts as a small turn and not as nearly a full circle; the
                        // first step, from a zero velocity, has no heading and is skipped.
                        maxTurn = Math.Max(maxTurn, Math.Abs(MathHelper.WrapAngle((float)(Math.Atan2(sprite.Velocity_Polar.Y, sprite.Velocity_Polar.X) - Math.Atan2(before.Y, before.X)))));
                    }
                }
                // The frame length is returned so the turn limit can be scaled per update; with a
                // 16 ms frame, 135 degrees a second allows about 2.16 degrees.
                return Tuple.Create(marks, misses, maxTurn, (float)Shared.mGameTime.ElapsedGameTime.TotalSeconds);
            });
            Assert.Equal(new[] { Color.White, Color.Black }, result.Item1);
            Assert.Equal(2, result.Item2.Count);
            Assert.All(result.Item2, miss => Assert.True(miss < 4));
            // Never turns faster than 135 degrees a second.
            Assert.InRange(result.Item3, 0.01, MathHelper.ToRadians(135) * result.Item4 + 1e-4);
        }

        /// <summary>
        /// An empty sprite type to fill the fragment pool.
        /// </summary>
        private sealed class J13_Fragment : SpriteBase, ISpriteBase { }

        [Fact]
        public void J13_SpriteFragmentsSpawnFromTheirPoolAndDrawWithOneInstancedModel()
        {
            var result = mGame.Get(() =>
            {
                CollisionManager gameCollisions = Shared.mCollisionManager;
                GameTime gameTime = Shared.mGameTime;
                try
                {
                    // The fragments register with a collision manager of their own, not the game's.
                    Shared.mCollisionManager = new CollisionManager();
                    SpriteSettings settings = new SpriteSettings(true);
                    settings.m_ModelPath = @"Models\Ball";
                    settings.m_velocityValue = 50;
                    settings.m_SpriteType = SpriteType.Environment;
                    settings.m_CollidesWith = SpriteType.Player;
                    // The asserts below expect a pool of six sprites that never grows.
                    SpriteFragmentsBase<J13_Fragment> fragments = new SpriteFragmentsBase<J13_Fragment>(2, new EZFX.SharedCode.MinMax(3, 4), true, settings);
                    fragments.LoadContent();
                    SpriteBase owner = new SpriteBase(new SpriteSettings(true));
                    owner.m_position_cartesian = new Vector3(100, 50, 0);
                    owner.m_scale = new Vector3(2);
                    owner.m_damage = 10;

                    fragments.SpawnFragments(owner);
                    // The clock moves on 10 ms with zero elapsed time, and Update gets
                    // TimeSpan.Zero, so the new fragments do not move and remain at the owner's
                    // position.
                    Shared.mGameTime = new GameTime(gameTime.TotalGameTime + TimeSpan.FromMilliseconds(10), TimeSpan.Zero);
                    fragments.Update(TimeSpan.Zero);
                    SpriteBase[] spawned = fragments.m_sprites.Where(s => s.m_SpriteState == SpriteState.Active).ToArray();
                    fragments.SpawnFragments(owner);
                    // Two more spawns ask for six fragments beyond the first three, more than the
                    // pool holds.
                    fragments.SpawnFragments(owner);
                    // Error.mCount is sampled before drawing so that only errors raised by the
                    // draw are counted.
                    int errors = Error.mCount;
                    fragments.Draw3DContent();
                    return Tuple.Create(spawned, fragments.m_sprites.Count(s => s.m_SpriteState != SpriteState.Available), fragments.m_sprites.Length,
                        Error.mCount - errors, fragments.m_InstanceRenderer.InstancedModel);
                }
                finally
                {
                    Shared.mCollisionManager = gameCollisions;
                    Shared.mGameTime = gameTime;
                }
            });
            // Three of a pool of six (three per owner for two owners) come alive at the owner with
            // 15% to 65% of its scale, damage by its scale, and a random velocity.
            Assert.Equal(3, result.Item1.Length);
            Assert.All(result.Item1, s =>
            {
                Assert.Equal(new Vector3(100, 50, 0), s.m_position_cartesian);
                // 15% to 65% of the owner's scale of 2 gives 0.3 to 1.3.
                Assert.InRange(s.m_scale.X, 0.3f, 1.3f);
                Assert.Equal(34, s.m_damage);
                // 50 is the velocity value set in the fragments' settings.
                Assert.InRange(Math.Abs(s.m_velocity_cartesian.X), 0, 50);
                // Every fragment holds the same matrices array as the first one.
                Assert.Same(result.Item1[0].m_matrices, s.m_matrices);
            });
            // Spawning again fills the pool and never grows it; drawing shares one model and its bones.
            Assert.Equal(6, result.Item2);
            Assert.Equal(6, result.Item3);
            Assert.Equal(0, result.Item4);
            Assert.NotNull(result.Item5);
            Assert.NotNull(result.Item1[0].m_matrices);
        }

        [Fact]
        public void J13_GameBaseRunsAGameOfItsOwnAndEndsItOnPadOneBack()
        {
            // MonoGame runs one Game per process and this one runs Game1, so GameBase runs in a
            // child process: the test assembly's own Main (GameBaseHost).
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "Pong.Tests.dll GameBase");
            // The relative path Pong.Tests.dll resolves against the test output folder.
            start.WorkingDirectory = AppContext.BaseDirectory;
            start.RedirectStandardOutput = true;
            using (Process child = Process.Start(start))
            {
                // Output is read asynchronously before waiting, so a full output pipe cannot stall
                // the child while the test waits for it to exit.
                System.Threading.Tasks.Task<string> output = child.StandardOutput.ReadToEndAsync();
                // After 60 seconds the child is killed, and the output task then ends with
                // whatever had been written.
                if (!child.WaitForExit(60000)) { child.Kill(); }
                // The child must write exactly this single line, apart from surrounding
                // whitespace, and exit with code 0.
                Assert.Equal("1280x720 4 PreserveContents True True True", output.Result.Trim());
                Assert.Equal(0, child.ExitCode);
            }
        }
    }
}
