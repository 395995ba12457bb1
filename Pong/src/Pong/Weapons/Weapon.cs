/*
 * Implements a weapon sprite built on SpriteBase from the weapon manager's settings, optionally
 * adding a thrust effect. Collisions that pass a type filter run the base handling. After that, an
 * invulnerable weapon emits impact particles and sound through its sprite manager, looked up in
 * Shared.mCollisionManager, while any other weapon deactivates once its health is zero or less.
 * Deactivation spawns explosion and impact particles, resets its emitters and then hands off to
 * the base deactivation.
 */
using System;
using Microsoft.Xna.Framework;
using SharedCode;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace Pong.Weapons
{
    public class Weapon : SpriteBase, ISpriteBase
    {
        public WeaponManagerSettings m_WeaponManagerSettings;

        /// <summary>
        /// Exceptions in the body are written through Error.Write_Ex instead of propagating. When
        /// no thrust settings are given, no Thrust2D is created here.
        /// </summary>
        public Weapon(WeaponManagerSettings weaponManagerSettings, WeaponManager manager, SpriteBase owner)
            : base(weaponManagerSettings.m_SpriteSettings, manager, ref owner)
        {
            try
            {
                m_WeaponManagerSettings = weaponManagerSettings;

                // The thrust settings are nullable, so .Value is read only after this null check.
                if (m_WeaponManagerSettings.m_Thrust2DSettings != null)
                    m_Thrust2D = new Thrust2D(weaponManagerSettings.m_Thrust2DSettings.Value);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #region Methods

        public override void HandleCollision(SpriteBase collidedSprite, SpriteType collidesWith)
        {
            SpriteBase owner = null;

            // Contacts with sprites of the same type, with asteroids or with anything flagged as a
            // weapon are ignored, so they cause no damage handling, particles or sound.
            if (collidedSprite.m_SpriteSettings.m_SpriteType != m_SpriteSettings.m_SpriteType && collidedSprite.m_SpriteSettings.m_SpriteType != SpriteType.Asteroid && !collidedSprite.m_SpriteSettings.m_isWeapon)
            {
                base.HandleCollision(collidedSprite, collidesWith);

                Shared.mCollisionManager.GetSpriteBase(m_AllSpritesIndex_owner, out owner);

                if (m_SpriteSettings.m_Invulnerable == true)
                {
                    // Calls AddParticlesFillCircle five times at the struck sprite's center, each
                    // time with the argument 10.
                    if (Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactParticles != null)
                        for (int i = 0; i < 5; i++)
                            Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactParticles.AddParticlesFillCircle(10, collidedSprite.Center_Polar);

                    // Plays the impact sound only when it is not already playing, so repeated
                    // contacts do not restart it.
                    if (Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactSoundInstance != null && Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactSoundInstance.State != SoundState.Playing)
                        Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactSoundInstance.Play();
                }
                else
                {
                    // Passes true when the struck sprite's health is also zero or less. Deactivate
                    // forwards that value as bypassDeactivateSound.
                    if (m_health <= 0)
                        Deactivate(collidedSprite.m_health <= 0);
                }
            }
        }

        public bool Update(TimeSpan elapsedTime)
        {
            return base.Update(elapsedTime);
        }

        /// <summary>
        /// An index below zero skips the manager's explosion and impact effects. The emitter resets
        /// and the base deactivation still run in that case.
        /// </summary>
        public void Deactivate(bool bypassDeactivateSound)
        {
            try
            {
                if (m_AllSpriteManagerBaseIndex > -1)
                {
                    if (Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_explosions != null)
                        Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_explosions.AddParticles(this.Center_Polar);

                    if (Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactParticles != null)
                        Shared.mCollisionManager.GetSpriteManagerBase(m_AllSpriteManagerBaseIndex).m_ImpactParticles.AddParticles(this.Center_Polar);
                }


                if (m_XMLEmitter_Update != null)
                    m_XMLEmitter_Update.ResetParticles();

                if (m_Thrust2D != null)
                    m_Thrust2D.ResetParticles();

                base.DeactivateSpriteBase(bypassDeactivateSound);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        public void ResetWeapons()
        {
            
        }

        /// <summary>
        /// Draws only while active and given a model. The diffuse color is restored from the
        /// settings before each draw, so a color changed elsewhere does not carry into the rendered
        /// model.
        /// </summary>
        public void Draw3DContent(ref Model model, Texture2D modelTexture)
        {
            try
            {
                if (this.m_SpriteState == SpriteState.Active && model != null)
                {
                    if (m_diffuseColor != m_SpriteSettings.m_diffuseColor)
                        m_diffuseColor = m_SpriteSettings.m_diffuseColor;

                    base.Draw3DContent(ref model, modelTexture);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        #endregion
    }
}
