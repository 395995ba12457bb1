/*
 * Builds the four preset weapon pool settings: pools of three blue or red bullets and pools of
 * eight blue or red blasts, which differ only in pool size and sprite settings. Each getter
 * returns a new struct that WeaponManagerSettings(true) fills with defaults and the initializer
 * then overrides, so a caller can change its copy without affecting the preset. All four use the
 * staged mine explosion with 15 particles.
 */
using SharedCode;
using Pong.Weapons;
using Microsoft.Xna.Framework;
using SharedCode.Particles2D;

namespace Pong.ObjectTemplates {
    public static class WeaponTemplates {

        public static WeaponManagerSettings Bullet_Blue {
            get {
                // m_sprites is the number of weapons the manager builds, so at most three bullets
                // from this preset can be out of the Available state at once. Fields not listed
                // keep the constructor's defaults, such as m_fixedToOwner false.
                return new WeaponManagerSettings(true) {
                    m_sprites = 3,
                    m_SpriteSettings = SpriteTemplates.BulletSettings_Blue,
                    m_DetonationPS2DSettings_Stages = ExplosionTemplates.mExplosion_Mines_Stages,
                    m_DetonationParticleCount = 15
                };
            }
        }

        public static WeaponManagerSettings Bullet_Red {
            get {
                return new WeaponManagerSettings(true) {
                    m_sprites = 3,
                    m_SpriteSettings = SpriteTemplates.BulletSettings_Red,
                    m_DetonationPS2DSettings_Stages = ExplosionTemplates.mExplosion_Mines_Stages,
                    m_DetonationParticleCount = 15
                };
            }
        }

        public static WeaponManagerSettings Blaster_Blue {
            get {
                return new WeaponManagerSettings(true) {
                    m_sprites = 8,
                    m_SpriteSettings = SpriteTemplates.BlastSettings_Blue,
                    m_DetonationPS2DSettings_Stages = ExplosionTemplates.mExplosion_Mines_Stages,
                    m_DetonationParticleCount = 15
                };
            }
        }

        public static WeaponManagerSettings Blaster_Red {
            get {
                return new WeaponManagerSettings(true) {
                    m_sprites = 8,
                    m_SpriteSettings = SpriteTemplates.BlastSettings_Red,
                    m_DetonationPS2DSettings_Stages = ExplosionTemplates.mExplosion_Mines_Stages,
                    m_DetonationParticleCount = 15
                };
            }
        }
    }

}
