/*
 * Checks the screen's safe area and the screen-to-world mapping, the rotated-rectangle overlap
 * test, and the collision manager. Sprites are built while a fresh CollisionManager stands in
 * Shared.mCollisionManager, the manager is updated at fixed game times, and each sprite's health
 * is read back as a string. Shared statics are restored in a finally block so the game keeps its
 * own manager and clock.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// The screen's bounds and spaces, the rotated-rectangle test, and the collision manager's rules.
    /// </summary>
    [Collection("Game")]
    public class CollisionRuleTests
    {
        private readonly GameFixture mGame;
        public CollisionRuleTests(GameFixture game) { mGame = game; }

        [Fact]
        public void TheSafeAreaIsTheInnerFourFifthsAndScreenAndWorldPointsMapOntoEachOther()
        {
            // Game1's screen is 1024 x 768; the world's origin is its centre with y up.
            Shared.CartesianRectangle safe = Shared.mBounds3D_SafeArea_Cartesian;
            // The margins are a tenth of the screen, truncated: 1024 / 10 gives 102 and 768 / 10
            // gives 76.
            Assert.Equal(new Rectangle(102, 76, 820, 616), Shared.mBounds2D_SafeArea);
            // Half of 820 and of 616 about the centre, with y up: ±410 and ±308.
            Assert.Equal(new[] { -410, 308, 410, -308 }, new[] { safe.Left, safe.Top, safe.Right, safe.Bottom });
            // Traced: x 512 + 100 = 612, and y 384 - 50 = 334 because screen y runs down.
            Assert.Equal(new Vector2(612, 334), Shared.Calculate2DCoordinates(new Vector3(100, 50, 0)));
            Assert.Equal(new Vector3(100, 50, 0), Shared.Calculate3DCoordinates(new Vector2(612, 334)));
        }

        [Theory]
        [InlineData(0f, 45, -40, false)]
        [InlineData(MathHelper.PiOver2, 45, -40, true)]
        [InlineData(MathHelper.PiOver2, 90, 0, false)]
        public void ARotatedBarCollidesWhereItReachesOnceTurnedAboutItsCentre(float rotation, int x, int y, bool collides)
        {
            // Unturned, the 100 x 10 bar spans y 0 to 10 and misses a box at y -40 to -30; turned
            // 90° about its centre (50, 5), it spans x 45 to 55 and y -45 to 55, so it meets the
            // box at (45, -40) but not the one at x 90 to 100.
            Assert.Equal(collides, Shared.CheckCollisionRotatedRectangles(new Rectangle(0, 0, 100, 10), rotation, new Rectangle(x, y, 10, 10), 0));
        }

        private sealed class Ship : SpriteBase { public Ship(SpriteSettings settings) : base(settings) { } }
        private sealed class Rock : SpriteBase { public Rock(SpriteSettings settings) : base(settings) { } }

        /// <summary>
        /// Every sprite has 30 health and a radius of 20 and lies on y = 0; ship chooses which of
        /// the two classes is built.
        /// </summary>
        private static SpriteBase Make(bool ship, SpriteType type, SpriteType collidesWith, int damage, float x)
        {
            SpriteSettings settings = new SpriteSettings(true);
            settings.m_SpriteType = type;
            settings.m_CollidesWith = collidesWith;
            settings.m_DefaultHealth = 30;
            settings.m_Damage = damage;
            settings.m_Radius = 20;
            SpriteBase sprite = ship ? (SpriteBase)new Ship(settings) : new Rock(settings);
            sprite.LoadContent(null);
            sprite.m_position_cartesian = new Vector3(x, 0, 0);
            // The sprite at x = 600 is outside the safe area's right edge of 410 and stays
            // inactive.
            sprite.Activate();
            return sprite;
        }

        [Fact]
        public void TouchingSpritesOfMatchingTypesHurtEachOtherOncePerDelayTheSpentAreFreedAndTheStrayNeverStart()
        {
            string result = mGame.Get(() =>
            {
                CollisionManager gameCollisions = Shared.mCollisionManager;
                GameTime now = Shared.mGameTime;
                try
                {
                    // The sprites register with a collision manager of the test's own.
                    Shared.mCollisionManager = new CollisionManager();
                    SpriteBase[] sprites =
                    {
                        Make(true, SpriteType.Player, SpriteType.Enemy, 5, 0),             // player
                        Make(false, SpriteType.Enemy, SpriteType.Player, 20, 10),          // touches it
                        Make(false, SpriteType.Neutral, SpriteType.Environment, 20, 5),    // touches it, types don't match
                        Make(false, SpriteType.Enemy, SpriteType.Player, 20, 200),         // too far
                        Make(false, SpriteType.Enemy, SpriteType.Player, 20, 600),         // off the screen: not activated
                        Make(true, SpriteType.Enemy, SpriteType.Player, 20, -5),           // touches it, same class
                        Make(false, SpriteType.Enemy, SpriteType.Enemy, 20, -200),         // alone, its own type in its mask
                    };
                    // Inactive sprites show as "-".
                    Func<string> health = () => string.Join(" ", sprites.Select(s => s.m_SpriteState == SpriteState.Active ? s.m_health.ToString() : "-"));
                    string activated = health();
                    Shared.mCollisionManager.Update();
                    // A second update at the same time deals no further damage.
                    Shared.mCollisionManager.Update();
                    string first = health();
                    // The clock moves on 16 ms and the elapsed time is kept, so the next update
                    // may hurt again.
                    Shared.mGameTime = new GameTime(now.TotalGameTime + TimeSpan.FromMilliseconds(16), now.ElapsedGameTime);
                    Shared.mCollisionManager.Update();
                    // The lone sprite never collides with itself, so it has no impact.
                    return activated + " / " + first + " / " + health() + " " + (sprites[6].m_LastImpact == TimeSpan.Zero);
                }
                finally
                {
                    Shared.mCollisionManager = gameCollisions;
                    Shared.mGameTime = now;
                }
            });
            // Traced: the player takes 20 once from the enemy at 10, giving 10, and deals 5,
            // giving 25; the neutral sprite, the far one and the same-class one stay at 30; after
            // 16 ms the player falls to -10 and shows "-", and the enemy drops to 20.
            Assert.Equal("30 30 30 30 - 30 30 / 10 25 30 30 - 30 30 / - 20 30 30 - 30 30 True", result);
        }
    }
}
