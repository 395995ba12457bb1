/*
 * Builds a particle emitter from the goal-explosion settings on the game's thread and checks two
 * things. One burst must move on the first update and be fully retired back into the free pool
 * after its lifetime. An emitter given a texture through Initialize must be able to draw its burst
 * inside a sprite batch.
 */
using System;
using System.Linq;
using EZFX.EZFX2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>The EZFX emitter, loaded from a settings file as the game loads it (on the game's thread).</summary>
    [Collection("Game")]
    public class ParticleRuleTests
    {
        private readonly GameFixture mGame;
        public ParticleRuleTests(GameFixture game) { mGame = game; }

        [Fact]
        public void AnEmitterEmitsMovesAndRetiresItsParticlesOverTheirLifetime()
        {
            string result = mGame.Get(() =>
            {
                // The second argument scales the pool: once every particle is retired, the
                // assertion expects the free count to be twice m_maxNumParticles.
                ParticleEmitter2D emitter = new ParticleEmitter2D(Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\GoalExplosion"), 2, Shared.Content);
                emitter.AddParticles(new Vector2(500, 300));
                Vector2[] start = emitter.ActiveParticles.Select(p => p.m_position).ToArray();
                GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
                emitter.Update(step);
                // Zip pairs particles by index, so this assumes the update neither reorders nor
                // removes any of them; a particle that stayed put makes moved false.
                bool moved = emitter.ActiveParticles.Select(p => p.m_position).Zip(start, (now, then) => now != then).All(b => b);
                // With 100 ms steps, m_maxLifetime * 10 + 1 updates run just past the lifetime,
                // e.g. 21 updates (2.1 s) for a lifetime of 2 s.
                for (int i = 0; i <= emitter.Settings.m_maxLifetime * 10; i++) { emitter.Update(step); }
                return start.Length + " " + moved + " " + emitter.ActiveParticles.Count + " " + emitter.FreeParticleCount;
            });
            string[] parts = result.Split(' ');
            Assert.True(int.Parse(parts[0]) > 0, result);
            Assert.Equal(new[] { "True", "0", mGame.Get(() => "" + 2 * Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\GoalExplosion").m_maxNumParticles) }, parts.Skip(1).ToArray());
        }

        [Fact]
        public void AnEmitterInitializedWithATextureDrawsItsParticlesWithIt()
        {
            int drawn = mGame.Get(() =>
            {
                ParticleSettings settings = Shared.Content.Load<ParticleSettings>(".\\ParticleSettings\\GoalExplosion");
                Texture2D texture = Shared.Content.Load<Texture2D>(settings.m_TextureFilename);
                ParticleEmitter2D emitter = new ParticleEmitter2D(settings, 1);
                emitter.Initialize(ref texture);
                emitter.AddParticles(new Vector2(500, 300));
                SpriteBatch batch = Shared.mSpriteBatch;
                batch.Begin();
                try { emitter.Draw(ref batch); }
                finally { batch.End(); }
                return emitter.ActiveParticles.Count;
            });
            Assert.True(drawn > 0);
        }
    }
}
