/*
 * Runs a fixed pool of Weapon sprites for one owner and launches them on request. The constructor
 * builds the pool and wires each weapon's range tracker and activation timer to handlers here. A
 * LoadContent call must follow, because every Fire variant checks ContentLoaded first and
 * otherwise throws into its own catch. A Fire variant picks Available weapons, sets their
 * velocity, rotation and detonation range, and starts each one's timer with a stagger; when a
 * timer ends, the handler places that bullet at the owner's center plus the offset and, for a
 * positive range, starts range tracking, whose hit deactivates it. All Fire variants share one
 * cooldown through m_fireDelay and m_lastFired, and most methods log exceptions through
 * Error.Write_Ex instead of rethrowing.
 */
using System;

using SharedCode;
using SharedCode.Particles2D;
using SharedCode.Weapons;
using MinMax = EZFX.SharedCode.MinMax;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using EZFX;
using EZFX.EZFX2D;

namespace Pong.Weapons {
    /// <summary>
    /// The init argument is never read; calling this constructor gives every field a starting
    /// value, including a fresh SpriteSettings and a default m_Thrust2DSettings, before an object
    /// initializer overrides chosen fields.
    /// </summary>
    public struct WeaponManagerSettings {
        /// <summary>
        /// When true, Update moves every weapon to the owner's center each frame, after the
        /// weapon's own update.
        /// </summary>
        public bool m_fixedToOwner;

        /// <summary>
        /// Pool size: the number of Weapon instances and of pivot slots the manager creates.
        /// </summary>
        public int m_sprites;
        public SpriteSettings m_SpriteSettings;
        public Thrust2DSettings? m_Thrust2DSettings;
        public ProximitySettings m_proximitySettings;

        /// <summary>
        /// LoadContent() builds the detonation system from this when it is set and uses the staged
        /// settings below only when this is null; the overloads that take a ParticleSystem2D read
        /// neither.
        /// </summary>
        public SharedCode.Particles2D.PS2DSettings m_DetonationPS2DSettings;
        public SharedCode.Particles2D.PS2DSettings_Stages m_DetonationPS2DSettings_Stages;
        public int m_DetonationParticleCount;

        public WeaponManagerSettings(bool init) {
            m_fixedToOwner = false;
            m_sprites = 0;
            m_SpriteSettings = new SpriteSettings();
            m_DetonationPS2DSettings = null;
            m_DetonationPS2DSettings_Stages = null;
            m_DetonationParticleCount = 0;
            m_Thrust2DSettings = new Thrust2DSettings();
            m_proximitySettings = null;
        }
    }

    public class WeaponManager : SpriteManagerBase, ISpriteManagerBase {

        /// <summary>
        /// Cooldown between volleys in milliseconds, copied from the sprite settings and compared
        /// against elapsed TotalMilliseconds; zero turns the cooldown off.
        /// </summary>
        public int m_fireDelay;
        /// <summary>
        /// Game time of the last volley; it stays TimeSpan.Zero until the first volley, which the
        /// cooldown checks read as never fired.
        /// </summary>
        public TimeSpan m_lastFired;

        public SpriteActions m_spriteActions;
        /// <summary>
        /// Sprite the weapons launch from; read by the timer handler for the launch position and by
        /// Update when m_fixedToOwner is set.
        /// </summary>
        public SpriteBase m_WeaponOwner;

        public WeaponManagerSettings m_WeaponManagerSettings;

        public Weapon[] m_Weapons;
        /// <summary>
        /// Launch position for each weapon, indexed by the same slot as m_Weapons through
        /// m_ManagerCollectionIndex and written when that weapon's timer ends.
        /// </summary>
        public Vector3[] m_pivotPositions;
        /// <summary>
        /// Each weapon gets a range tracker whose hit event deactivates it, its slot index and an
        /// activation timer; the loop must finish before InitializeWeapons, which subscribes to
        /// those timers.
        /// </summary>
        public WeaponManager(SpriteBase owner, WeaponManagerSettings WeaponManagerSettings)
            : base(WeaponManagerSettings.m_SpriteSettings) {
            try {
                m_WeaponManagerSettings = WeaponManagerSettings;
                m_WeaponOwner = owner;
                m_fireDelay = WeaponManagerSettings.m_SpriteSettings.m_fireDelay;
                m_Weapons = new Weapon[WeaponManagerSettings.m_sprites];
                m_pivotPositions = new Vector3[WeaponManagerSettings.m_sprites];
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i] = new Weapon(WeaponManagerSettings, this, owner);
                    m_Weapons[i].m_SpriteRange = new SpriteRange(m_Weapons[i]);
                    m_Weapons[i].m_SpriteRange.SpriteRangeHit += m_SpriteRange_SpriteRangeHit;
                    // The timer handler uses this index to write m_pivotPositions, so it must
                    // equal the weapon's slot in m_Weapons.
                    m_Weapons[i].m_ManagerCollectionIndex = i;
                    m_Weapons[i].m_activateTimer = new SpriteTimer(m_Weapons[i]);
                }
                InitializeWeapons();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Reaching the detonation range deactivates the weapon that owns the tracker; the cast
        /// takes the tracker's owner to be a Weapon, and any exception is logged.
        /// </summary>
        void m_SpriteRange_SpriteRangeHit(SpriteRange sender, ref SpriteBase owner, Vector3 position) {
            try {
                (owner as Weapon).Deactivate(false);
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Counts every weapon in any state other than Available, so ActiveWeapons plus
        /// AvailableWeapons equals the pool size; if the loop throws, the error is logged and the
        /// count so far is returned.
        /// </summary>
        public int ActiveWeapons {
            get {
                int count = 0;
                try {
                    for (int i = 0; i < m_Weapons.Length; i++) {
                        if (m_Weapons[i].m_SpriteState != SpriteState.Available) {
                            count++;
                        }
                    }
                }
                catch (Exception ex) { Error.Write_Ex(ex); }
                return count;
            }
        }

        public int AvailableWeapons {
            get {
                int count = 0;
                try {
                    for (int i = 0; i < m_Weapons.Length; i++) {
                        if (m_Weapons[i].m_SpriteState == SpriteState.Available) {
                            count++;
                        }
                    }
                }
                catch (Exception ex) { Error.Write_Ex(ex); }
                return count;
            }
        }

        /// <summary>
        /// Only the pool reference is dropped; later calls that loop over m_Weapons throw inside
        /// their own catch and just log.
        /// </summary>
        public void Dispose() {
            m_Weapons = null;
        }
        /// <summary>
        /// Every timer reports to the one handler below; this runs once from the constructor, and a
        /// second call would subscribe again so each timer end would run the handler twice.
        /// </summary>
        protected void InitializeWeapons() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].m_activateTimer.TimerEnded += new SpriteTimer.TimerEnded_EventHandler(m_activateTimer_TimerEnded);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Runs when a weapon's activation delay ends. The sprite is looked up in the collision
        /// manager by the index the timer passes, placed relative to the owner, its launch position
        /// stored as both seek origin and pivot, and range tracking started.
        /// </summary>
        void m_activateTimer_TimerEnded(SpriteTimer sender, int AllSpritesIndex_owner, Vector3 PositionOffset) {
            SpriteBase bullet = null;
            SpriteBase owner = null;
            try {
                Shared.mCollisionManager.GetSpriteBase(AllSpritesIndex_owner, out bullet);
                if (bullet.m_SpriteSettings.m_SpriteType == SpriteType.WEAPON) {
                    Shared.mCollisionManager.GetSpriteBase(bullet.m_AllSpritesIndex_owner, out owner);
                }

                Vector3 pos = m_WeaponOwner.Center_Cartesian;
                // The bullet sits at the owner's center before its center is read, so the next
                // line measures from there. Example: pos.Y 100 and the bullet's center then
                // reading Y 104 make pos.Y 96 before the offset is added; X keeps the owner's
                // center.
                bullet.m_position_cartesian = pos;

                pos.Y -= (bullet.Center_Cartesian.Y - pos.Y);
                pos = Vector3.Add(pos, PositionOffset);

                bullet.m_position_cartesian = pos;
                bullet.m_seekOrigin = pos;

                m_pivotPositions[bullet.m_ManagerCollectionIndex] = pos;

                // Range tracking starts only for a positive range, so a detonation range of 0, the
                // default in the short Fire overloads, gives the bullet no range hit.
                if (bullet.m_SpriteRange != null) {
                    if (bullet.m_SpriteRange.Range > 0) {
                        bullet.m_SpriteRange.Start(pos);
                    }
                }

            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Each shorter overload supplies one default to the next: zero velocity, one shot, zero
        /// offset, zero fuse delay, zero rotation, range 0, cooldown respected and on-activate not
        /// bypassed.
        /// </summary>
        public bool Fire() { return Fire(Vector3.Zero); }
        public bool Fire(Vector3 velocity) { return Fire(velocity, 1); }
        public bool Fire(Vector3 velocity, int shotsToFire) { return Fire(velocity, shotsToFire, Vector3.Zero); }
        public bool Fire(Vector3 velocity, int shotsToFire, Vector3 offset) { return Fire(velocity, shotsToFire, offset, 0); }
        public bool Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay) { return Fire(velocity, shotsToFire, offset, fuseDelay, 0.0f); }
        public bool Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ) { return Fire(velocity, shotsToFire, offset, fuseDelay, rotationZ, 0.0f); }
        public bool Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange) { return Fire(velocity, shotsToFire, offset, fuseDelay, rotationZ, detonationRange, false); }
        public bool Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange, bool bypassFireDelay) { return Fire(velocity, shotsToFire, offset, fuseDelay, rotationZ, detonationRange, bypassFireDelay, false); }
        /// <summary>
        /// Starts up to shotsToFire Available weapons in slot order, all with the same velocity,
        /// and staggers their timers by fuseDelay. Returns true only when at least one weapon was
        /// started; false during cooldown, with no Available weapon, or after a logged exception
        /// such as missing content.
        /// </summary>
        public bool Fire(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange, bool bypassFireDelay, bool bypassOnSpriteActivate) {
            bool generatedSomething = false;
            try {
                if (!ContentLoaded()) { throw new Exception("No Content Loaded for this WeaponManager"); }

                // The volley goes ahead when bypassFireDelay is set, the cooldown is zero, nothing
                // has fired yet, or at least m_fireDelay ms have passed. Example: m_fireDelay 250,
                // last volley at 1.00 s and now 1.20 s give 200 ms, so nothing fires and false is
                // returned.
                int delay;
                int i;
                // A zero m_lastFired means it has never fired.
                if (bypassFireDelay || m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).TotalMilliseconds >= m_fireDelay) {
                    // Delays accumulate per shot: fuseDelay 100 with three shots gives timers of
                    // 0, 100 and 200.
                    delay = 0;
                    for (i = 0; i < m_Weapons.Length; i++) {
                        if (m_Weapons[i].m_SpriteState == SpriteState.Available) {
                            m_Weapons[i].m_velocity_cartesian = velocity;
                            m_Weapons[i].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, delay, offset);
                            m_Weapons[i].m_rotation = new Vector3(0, 0, rotationZ);
                            m_Weapons[i].m_SpriteRange.Range = detonationRange;
                            m_Weapons[i].m_bypass_OnSpriteActivate = bypassOnSpriteActivate;

                            // The count drops before the test, so a shotsToFire of 0 or less still
                            // starts one weapon; with fewer Available weapons than shots, only
                            // those weapons fire.
                            shotsToFire--;
                            delay += fuseDelay;
                            generatedSomething = true;

                            if (shotsToFire <= 0) {
                                break;
                            }
                        }
                    }
                    // The cooldown restarts even when no weapon was Available.
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            return generatedSomething;
        }

        /// <summary>
        /// Fires up to shotsToFire weapons, each in its own random direction scaled by speed, with
        /// the same cumulative fuseDelay stagger and cooldown as Fire; it returns nothing and does
        /// not set m_bypass_OnSpriteActivate.
        /// </summary>
        public void FireBloom(float speed, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange, float circlePercentage) {
            try {
                float angle = 0f;
                if (!ContentLoaded()) { throw new Exception("No Content Loaded for this WeaponManager"); }

                int delay;
                int i;
                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).TotalMilliseconds >= m_fireDelay) {
                    delay = 0;
                    for (i = 0; i < m_Weapons.Length; i++) {
                        if (m_Weapons[i].m_SpriteState == SpriteState.Available) {
                            // The angle is drawn from zero up to circlePercentage of a full turn:
                            // 0.25 limits shots to the first quarter circle, 1 allows any
                            // direction.
                            angle = Shared.RandomF(0, MathHelper.TwoPi * circlePercentage);
                            m_Weapons[i].m_velocity_cartesian = new Vector3(Shared.CalculateVelocityFromAngle(angle), 0) * speed;
                            m_Weapons[i].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, delay, offset);
                            m_Weapons[i].m_rotation = new Vector3(0, 0, rotationZ);
                            m_Weapons[i].m_SpriteRange.Range = detonationRange;

                            shotsToFire--;
                            delay += fuseDelay;

                            if (shotsToFire <= 0) {
                                break;
                            }
                        }
                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Fans the shots out from the aim direction of velocity in equal steps of spreadAngle
        /// divided by shotsToFire, all at velocity's speed, with a cumulative fuseDelay stagger.
        /// </summary>
        public void FireSpread(Vector3 velocity, int shotsToFire, Vector3 offset, int fuseDelay, float rotationZ, float detonationRange, float spreadAngle) {
            try {
                if (!ContentLoaded()) { throw new Exception("No Content Loaded for this WeaponManager"); }

                int delay;
                double currentAngle;
                double angleIncrement;
                Vector2[] shots;
                int i;
                int h;
                int k;
                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).TotalMilliseconds >= m_fireDelay) {
                    currentAngle = Shared.CalculateAngleFromVelocity(new Vector2(velocity.X, velocity.Y));
                    // Example: spreadAngle 1.0 and 4 shots give a step of 0.25, so the angles are
                    // aim, aim+0.25, aim+0.5 and aim+0.75; the fan starts at the aim and stops one
                    // step short of aim+spreadAngle.
                    angleIncrement = spreadAngle / shotsToFire;
                    shots = new Vector2[shotsToFire];

                    for (i = 0; i < shots.Length; i++) {
                        // Only the direction changes per shot; every shot keeps the speed
                        // velocity.Length().
                        shots[i] = Shared.CalculateVelocityFromAngle(currentAngle) * velocity.Length();
                        currentAngle += angleIncrement;
                    }

                    delay = 0;
                    h = 0;
                    // k walks the pool and h walks the precomputed shots, so shot h goes to the
                    // h-th Available weapon; shots beyond the number of Available weapons are not
                    // launched.
                    for (k = 0; k < m_Weapons.Length; k++) {
                        if (m_Weapons[k].m_SpriteState == SpriteState.Available) {
                            m_Weapons[k].m_velocity_cartesian = new Vector3(shots[h], 0);
                            m_Weapons[k].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, delay, offset);
                            m_Weapons[k].m_rotation = new Vector3(0, 0, rotationZ);
                            m_Weapons[k].m_SpriteRange.Range = detonationRange;

                            shotsToFire--;
                            h++;
                            delay += fuseDelay;                            

                            if (shotsToFire <= 0) {
                                break;
                            }
                        }
                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Builds the same fan as the overload above, but the stagger between shots is random
        /// within fuseDelay.
        /// </summary>
        public void FireSpread(Vector3 velocity, int shotsToFire, Vector3 offset, MinMax fuseDelay, float rotationZ, float detonationRange, float spreadAngle) {
            try {
                if (!ContentLoaded()) { throw new Exception("No Content Loaded for this WeaponManager"); }

                int delay;
                double currentAngle;
                double angleIncrement;
                Vector2[] shots;
                int i;
                int h;
                int k;
                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).TotalMilliseconds >= m_fireDelay) {
                    currentAngle = Shared.CalculateAngleFromVelocity(new Vector2(velocity.X, velocity.Y));
                    angleIncrement = spreadAngle / shotsToFire;
                    shots = new Vector2[shotsToFire];

                    for (i = 0; i < shots.Length; i++) {
                        shots[i] = Shared.CalculateVelocityFromAngle(currentAngle) * velocity.Length();
                        currentAngle += angleIncrement;
                    }

                    delay = 0;
                    h = 0;
                    for (k = 0; k < m_Weapons.Length; k++) {
                        if (m_Weapons[k].m_SpriteState == SpriteState.Available) {
                            m_Weapons[k].m_velocity_cartesian = new Vector3(shots[h], 0);
                            m_Weapons[k].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, delay, offset);
                            m_Weapons[k].m_rotation = new Vector3(0, 0, rotationZ);
                            m_Weapons[k].m_SpriteRange.Range = detonationRange;

                            shotsToFire--;
                            h++;
                            // Random.Next excludes its upper bound, so with min 50 and max 100
                            // each shot waits 50 to 99 longer than the one before, and the delays
                            // keep accumulating.
                            delay += Shared.mRandom.Next(fuseDelay.minValue, fuseDelay.maxValue);

                            if (shotsToFire <= 0) {
                                break;
                            }
                        }
                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Fans the shots around the aim rather than from it. Returns true whenever the cooldown
        /// allowed the volley, even if no weapon was Available, and false during cooldown or after
        /// a logged exception.
        /// </summary>
        public bool FireSpreadCentered(Vector3 velocity, int shotsToFire, Vector3 offset, MinMax fuseDelay, float rotationZ, float detonationRange, float spreadAngle) {
            try {
                if (!ContentLoaded()) { throw new Exception("No Content Loaded for this WeaponManager"); }

                int shotIndex;
                float currentAngle;
                float angleIncrement;
                Vector2[] shots;
                int i;
                int h;
                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).TotalMilliseconds >= m_fireDelay) {
                    currentAngle = (float)Shared.CalculateAngleFromVelocity(new Vector2(velocity.X, velocity.Y));
                    angleIncrement = spreadAngle / shotsToFire;
                    // The first shot starts half the spread before the aim, plus the fixed 0.2
                    // shift, and is then wrapped. Example, ignoring wrapping: aim 0, spreadAngle
                    // 1.0 and 4 shots give -0.3, -0.05, 0.2 and 0.45.
                    currentAngle -= spreadAngle / 2;
                    currentAngle += 0.2f;
                    currentAngle = Shared.WrapAngle(currentAngle);
                    shots = new Vector2[shotsToFire];

                    for (i = 0; i < shots.Length; i++) {
                        shots[i] = Shared.CalculateVelocityFromAngle(currentAngle) * velocity.Length();
                        currentAngle += angleIncrement;
                    }

                    shotIndex = 0;
                    for (h = 0; h < m_Weapons.Length; h++) {
                        if (m_Weapons[h].m_SpriteState == SpriteState.Available) {
                            m_Weapons[h].m_velocity_cartesian = new Vector3(shots[shotIndex], 0);
                            // Delays come from the weapon's slot parity rather than a running sum:
                            // even slots draw 0 to 49, odd slots 150 to 199, so one volley arrives
                            // in two groups.
                            m_Weapons[h].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, ((h % 2 == 0) ? Shared.mRandom.Next(0, 50) : Shared.mRandom.Next(150, 200)), offset);
                            m_Weapons[h].m_rotation = new Vector3(0, 0, rotationZ);
                            m_Weapons[h].m_SpriteRange.Range = detonationRange;

                            shotsToFire--;
                            shotIndex++;

                            if (shotsToFire <= 0) {
                                break;
                            }
                        }
                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                    return true;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
            return false;
        }

        /// <summary>
        /// Each shot takes a random angle within the spread around the aim.
        /// </summary>
        public void FireSpreadRandomized(Vector3 velocity, int shotsToFire, Vector3 offset, MinMax fuseDelay, float rotationZ, float detonationRange, float spreadAngle) {
            try {
                if (!ContentLoaded()) { throw new Exception("No Content Loaded for this WeaponManager"); }

                int delay;
                double currentAngle;
                float lowRange;
                float highRange;
                Vector2[] shots;
                int i;
                int h;
                int k;
                if (m_fireDelay == 0 || m_lastFired == TimeSpan.Zero || Shared.mGameTime.TotalGameTime.Subtract(m_lastFired).TotalMilliseconds >= m_fireDelay) {
                    currentAngle = Shared.CalculateAngleFromVelocity(new Vector2(velocity.X, velocity.Y));
                    // The high edge is taken from the wrapped low edge, so the spread stays one
                    // unbroken range even where it crosses the wrap point.
                    lowRange = Shared.WrapAngle((float)currentAngle - (spreadAngle / 2));
                    highRange = lowRange + spreadAngle;
                    shots = new Vector2[shotsToFire];

                    for (i = 0; i < shots.Length; i++) {
                        // Each shot draws its own angle, so shots may overlap or leave gaps, while
                        // the stagger between them accumulates randomly within fuseDelay as in the
                        // MinMax FireSpread.
                        shots[i] = Shared.CalculateVelocityFromAngle(Shared.RandomF(lowRange, highRange)) * velocity.Length();
                    }

                    delay = 0;
                    h = 0;
                    for (k = 0; k < m_Weapons.Length; k++) {
                        if (m_Weapons[k].m_SpriteState == SpriteState.Available) {
                            m_Weapons[k].m_velocity_cartesian = new Vector3(shots[h], 0);
                            m_Weapons[k].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, delay, offset);
                            m_Weapons[k].m_rotation = new Vector3(0, 0, rotationZ);
                            m_Weapons[k].m_SpriteRange.Range = detonationRange;

                            shotsToFire--;
                            h++;
                            delay += Shared.mRandom.Next(fuseDelay.minValue, fuseDelay.maxValue);

                            if (shotsToFire <= 0) {
                                break;
                            }
                        }
                    }
                    m_lastFired = Shared.mGameTime.TotalGameTime;
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Takes a detonation system built elsewhere, so the settings' detonation fields are not
        /// read on this path; m_explosions is set before base.LoadContent, and the weapons receive
        /// their content last.
        /// </summary>
        public void LoadContent(ParticleSystem2D detonationParticles) {
            try {
                m_explosions = detonationParticles;
                base.LoadContent();
                LoadSpriteContent();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Adds an impact emitter when EZFXDImpactParticles has a value: its particle settings are
        /// loaded through the content pipeline from m_ParticleSettingsFile, and m_EffectCount sizes
        /// the emitter. Without a value, m_ImpactParticles keeps whatever it held.
        /// </summary>
        public void LoadContent(ParticleSystem2D detonationParticles, XMLParticles? EZFXDImpactParticles) {
            try {
                if (EZFXDImpactParticles != null) {
                    ParticleSettings psSettings = Shared.Content.Load<ParticleSettings>(EZFXDImpactParticles.Value.m_ParticleSettingsFile);
                    m_ImpactParticles = new ParticleEmitter2D(psSettings, EZFXDImpactParticles.Value.m_EffectCount);
                }

                m_explosions = detonationParticles;
                base.LoadContent();
                LoadSpriteContent();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// When both detonation settings are null, m_explosions keeps whatever it held, and Update
        /// and Draw2DEffects skip it if that is null.
        /// </summary>
        public override void LoadContent() {
            try {
                if (m_WeaponManagerSettings.m_DetonationPS2DSettings != null) {
                    m_explosions = new ParticleSystem2D(m_WeaponManagerSettings.m_DetonationPS2DSettings, m_WeaponManagerSettings.m_DetonationParticleCount);
                }
                else if (m_WeaponManagerSettings.m_DetonationPS2DSettings_Stages != null) {
                    m_explosions = new ParticleSystem2D(m_WeaponManagerSettings.m_DetonationPS2DSettings_Stages, m_WeaponManagerSettings.m_DetonationParticleCount);
                }

                base.LoadContent();
                LoadSpriteContent();
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Hands the manager's model and its update, activate and deactivate animation textures to
        /// each weapon; every LoadContent overload runs this after base.LoadContent, so the weapons
        /// receive these fields as they stand at that point.
        /// </summary>
        public void LoadSpriteContent() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].LoadContent(m_model, m_animationTexture_Update, m_animationTexture_Activate, m_animationTexture_Deactivate);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Checks to see if either the 2d or 3d content for this Weapon Manager is loaded.
        /// </summary>
        public bool ContentLoaded() {
            // Only the first weapon is checked for an emitter or laser, since the constructor
            // builds every weapon from the same settings; an empty pool with no model or texture
            // counts as not loaded.
            if (m_model != null) { return true; }
            if (m_animationTexture_Update != null) { return true; }

            if (m_Weapons.Length > 0) {
                if (m_Weapons[0].m_XMLEmitter_Update != null) { return true; }
                if (m_Weapons[0].m_Laser != null) { return true; }
            }
            return false;
        }

        /// <summary>
        /// The owner snap comes after each weapon's own Update, so with m_fixedToOwner set it
        /// overwrites that frame's movement. Both particle systems update on the shared game time,
        /// not on elapsedTime.
        /// </summary>
        public virtual void Update(TimeSpan elapsedTime) {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Update(elapsedTime);


                    if (m_WeaponManagerSettings.m_fixedToOwner) {
                        m_Weapons[i].m_position_cartesian = m_WeaponOwner.Center_Cartesian;
                    }
                }

                if (m_explosions != null) {
                    m_explosions.Update(Shared.mGameTime);
                }

                if (m_ImpactParticles != null) {
                    m_ImpactParticles.Update(Shared.mGameTime);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        public void Draw2DContent() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Draw2DContent();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        public virtual void Draw2DEffects() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Draw2DEffects();
                }

                if (m_explosions != null) {
                    m_explosions.Draw(Shared.mGameTime);
                }

                if (m_ImpactParticles != null) {
                    m_ImpactParticles.Draw(ref Shared.mSpriteBatch);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        public void Draw2DThrustEffects() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Draw2DThrustEffects();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Every weapon draws the manager's single shared model with the manager's model texture.
        /// </summary>
        public void Draw3DContent() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Draw3DContent(ref m_model, m_modelTexture);
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        public void Draw3DContentWithInternalShader() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Draw3DContentWithInternalShader();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
        public void Draw3DEffects() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].Draw3DEffects();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }

        /// <summary>
        /// Forces every slot back to Available whatever its state and resets its timer and weapons;
        /// m_lastFired is left alone, so the cooldown still applies to the next volley.
        /// </summary>
        public void ResetSpriteState() {
            try {
                for (int i = 0; i < m_Weapons.Length; i++) {
                    m_Weapons[i].m_SpriteState = SpriteState.Available;
                    m_Weapons[i].m_activateTimer.Reset();
                    m_Weapons[i].ResetWeapons();
                }
            }
            catch (Exception ex) { Error.Write_Ex(ex); }
        }
    }
}
