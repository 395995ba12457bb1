/*
 * Bundles every per-sprite configuration value into one struct. It covers model and texture paths,
 * scale, rotation and motion, health, damage and points, sound, animation and seek settings, and
 * sprite type and collision type. It also holds optional lightning, laser, waypoint and particle
 * settings, plus material and lighting values. The constructor gives each field a starting value;
 * nothing here reads them.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;       using System.Collections.Generic;
#endregion

namespace SharedCode
{
    public struct SpriteSettings
    {
        public Rectangle m_CollisionRectangle;
        public String m_ModelPath;
        public String m_ModelTexturePath;
        public String m_name;
        public Vector3 m_Scale;
        public Vector3 m_Rotation;
        public Vector3 m_velocity;
        public Vector3 m_rotationSpeed;
        public Vector3 m_diffuseColor;
        public int m_velocityValue;
        public float m_Speed;
        public float m_Radius;
        public bool m_isWeapon;
        public int m_DefaultHealth;
        public bool m_Invulnerable;
        public int  m_Damage;
        public bool m_ignoreScrollSpeed;
        public SoundEffectSettings m_ActivateSoundEffect;
        public SoundEffectSettings m_DeActivateSoundEffect;
        /// <summary>
        /// This field is nullable so that having no impact sound can be told apart from a
        /// default-constructed SoundEffectSettings, unlike the activate and deactivate sounds.
        /// </summary>
        public SoundEffectSettings? m_ImpactSoundEffect;
        public int m_points;
        public SeekSettings m_SeekSettings;
        public int m_fireDelay;
        public AnimationSettings m_AnimationSettings_Update;
        public AnimationSettings m_AnimationSettings_Activate;
        public AnimationSettings m_AnimationSettings_Deactivate;
        public SpriteType m_SpriteType;
        public SpriteType m_CollidesWith;
        public SpriteActions m_SpriteActions;
        /// <summary>
        /// These settings are assigned null in the constructor, so they are reference types and
        /// stay null when a sprite has no lightning bolt or laser.
        /// </summary>
        public LightningEffects.LightningBolt3DSettings m_LightningBolt3DSettings;
        public LightningEffects.LaserSettings m_LaserSettings;
        public bool m_AllowOutOfBoundsActivation;
        public bool m_AllowSpriteToExistOutOfBounds;
        public Waypoints.WaypointListSettings m_WaypointListSettings;
        /// <summary>
        /// Null means the sprite has no particle effect during updates.
        /// </summary>
        public XMLParticles? m_XMLParticles_Update;

        public BasicEffectSettings m_BasicEffectSettings;

        /// <summary>
        /// The bool argument is ignored. new SpriteSettings() without it skips this body, leaving
        /// m_Scale at zero and m_BasicEffectSettings all zero instead of the values below. A struct
        /// constructor must assign every field, so any new field needs a line here.
        /// </summary>
        public SpriteSettings(bool initialize)
        {
            m_CollisionRectangle = new Rectangle();
            m_ModelPath = null;
            m_name = "";
            m_ModelTexturePath = null;
            m_Scale = new Vector3(1);
            m_Rotation = Vector3.Zero;
            m_velocity = Vector3.Zero;
            m_rotationSpeed = Vector3.Zero;
            m_diffuseColor = Vector3.One;
            m_velocityValue = 0;
            m_Speed = 0;
            m_Radius = 0;
            m_isWeapon = false;
            m_Invulnerable = false;
            m_DefaultHealth = 0;
            m_Damage = 0;
            m_fireDelay = 0;
            m_ActivateSoundEffect = new SoundEffectSettings();
            m_DeActivateSoundEffect = new SoundEffectSettings();
            m_ImpactSoundEffect = null;
            m_points = 0;
            m_AnimationSettings_Update = new AnimationSettings();
            m_AnimationSettings_Activate = new AnimationSettings();
            m_AnimationSettings_Deactivate = new AnimationSettings();
            m_ignoreScrollSpeed = false;
            m_SeekSettings = new SeekSettings();
            m_SpriteType = SpriteType.None;
            m_CollidesWith = SpriteType.None;
            m_SpriteActions = SpriteActions.None;
            m_LightningBolt3DSettings = null;
            m_LaserSettings = null;
            m_AllowOutOfBoundsActivation = false;
            m_AllowSpriteToExistOutOfBounds = false;
            m_WaypointListSettings = null;
            m_XMLParticles_Update = null;
            // Calling the BasicEffectSettings constructor gives a white diffuse color, alpha 1 and
            // enabled lights rather than zeros.
            m_BasicEffectSettings = new BasicEffectSettings(true);
        }
    }
}
