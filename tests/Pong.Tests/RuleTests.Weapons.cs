/*
 * Finds the weapon manager among the collision manager's sprite managers and fires a randomized
 * four-shot spread straight left. It collects the velocities of the weapons whose state changed,
 * then restores the pool and the last-fired time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Pong.Weapons;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>A paddle's weapon pool, fired on the game's thread; the pool is put back as it was.</summary>
    [Collection("Game")]
    public class WeaponRuleTests
    {
        private readonly GameFixture mGame;
        public WeaponRuleTests(GameFixture game) { mGame = game; }

        [Fact]
        public void ARandomSpreadAimedWhereTheAngleWrapsKeepsItsShotsAroundTheAim()
        {
            Vector3[] shots = mGame.Get(() =>
            {
                WeaponManager weapons = null;
                // Scans indices until one is a WeaponManager or the collision manager returns
                // null; if none is found, weapons stays null and the next line throws.
                for (int i = 0; weapons == null && Shared.mCollisionManager.GetSpriteManagerBase(i) != null; i++) { weapons = Shared.mCollisionManager.GetSpriteManagerBase(i) as WeaponManager; }
                TimeSpan lastFired = weapons.m_lastFired;
                SpriteState[] states = weapons.m_Weapons.Select(w => w.m_SpriteState).ToArray();
                try
                {
                    // Straight left, where the angle wraps from pi to -pi: four shots in half a radian.
                    weapons.m_lastFired = TimeSpan.Zero;
                    weapons.FireSpreadRandomized(new Vector3(-100, 0, 0), 4, Vector3.Zero, new EZFX.SharedCode.MinMax(0, 1), 0, 0, 0.5f);
                    return weapons.m_Weapons.Where((w, i) => w.m_SpriteState != states[i]).Select(w => w.m_velocity_cartesian).ToArray();
                }
                finally
                {
                    for (int i = 0; i < states.Length; i++) { weapons.m_Weapons[i].m_activateTimer.Reset(); weapons.m_Weapons[i].m_SpriteState = states[i]; }
                    weapons.m_lastFired = lastFired;
                }
            });
            Assert.NotEmpty(shots);
            // Atan2(|Y|, -X) is 0 straight left and pi straight right, e.g. (-100, 10) gives about
            // 0.1 and passes while (100, 0) gives pi and fails; the bound is half the 0.5 spread
            // plus slack.
            Assert.All(shots, v => Assert.InRange(Math.Atan2(Math.Abs(v.Y), -v.X), 0, 0.2501));
        }
    }
}
