using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedCode;

namespace Pong.Tests
{
    /// <summary>
    /// Entry point of the test assembly. MonoGame runs one Game per process and the tests' process
    /// runs Game1, so `dotnet Pong.Tests.dll GameBase` runs the shared library's GameBase on its own:
    /// after a second and a half it holds pad One's Back, and prints what GameBase set up once its
    /// own Update has ended the game.
    /// </summary>
    public static class GameBaseHost
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] != "GameBase") { return 0; }
            int frames = 0;
            VirtualGamePads.KeyboardSource = () => new KeyboardState(frames > 90 ? new[] { Keys.Delete } : new Keys[0]);
            using (GameBase game = new GameBase())
            {
                game.Components.Add(new Counter(game, () => frames++));
                game.Run();
                PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
                Console.WriteLine("{0}x{1} {2} {3} {4} {5} {6}", pp.BackBufferWidth, pp.BackBufferHeight, pp.MultiSampleCount, pp.RenderTargetUsage,
                    Shared.mGame == game, Shared.mSpriteBatch != null, Shared.mFrameRate > 0);
            }
            return 0;
        }

        private sealed class Counter : GameComponent
        {
            private readonly Action mTick;
            public Counter(Game game, Action tick) : base(game) { mTick = tick; }
            public override void Update(GameTime gameTime) { mTick(); }
        }
    }
}
