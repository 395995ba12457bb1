/*
 * Builds the SpriteSettings for each kind of sprite in the game: the ball, the two paddles, the
 * pegs, and blue and red variants of two projectiles. Each static property builds a new settings
 * object, with new particle and sound settings, on every read. A caller can therefore change the
 * one it gets without affecting later reads. The type pairs link the templates: the ball is an
 * Enemy colliding with Player sprites, and pegs are Asteroids colliding with Enemies. Paddles and
 * projectiles are Player sprites, and the projectiles collide with Asteroids and Enemies.
 */
using System;
using SharedCode;
using SharedCode.LightningEffects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pong
{
    public class SpriteTemplates
    {
        public static SpriteSettings BallSettings
        {
            get
            {                
                SpriteSettings _settings = new SpriteSettings(true);

                // The ball may exist outside the bounds; its collision box is 40 by 40.
                _settings.m_AllowSpriteToExistOutOfBounds = true;                
                _settings.m_Radius = 15f;
                _settings.m_Damage = 10;

                // Vector3(float) sets all three components, so the ball spins by -0.01 about each
                // axis.
                _settings.m_rotationSpeed = new Vector3(-0.01f);

                _settings.m_SpriteType = SpriteType.Enemy;
                _settings.m_CollidesWith = SpriteType.Player;
                _settings.m_CollisionRectangle = new Rectangle(0, 0, 40, 40);

                _settings.m_XMLParticles_Update = new XMLParticles(@".\ParticleSettings\Commetfire", 3);

                return _settings;
            }
        }

        public static SpriteSettings PaddleSettings_Left
        {
            get
            {
                SpriteSettings _settings = new SpriteSettings(true);
                
                // The paddle is given as a laser 95 long and 12 thick, turned by PI/2 (a quarter
                // turn), centred, and offset 4 along +X.
                LaserSettings _laser = new LaserSettings();
                _laser.m_length = 95f;
                _laser.m_thickness = 12f;

                _laser.m_ExteriorColor = Color.Blue;

                _laser.m_angle = (float)(Math.PI / 2f);
                _laser.m_Centered = true;
                _laser.m_offset = new Vector3(4f, 0f, 0f);

                _settings.m_LaserSettings = _laser;

                _settings.m_Damage = 0;

                _settings.m_SpriteType = SpriteType.Player;
                _settings.m_CollidesWith = SpriteType.Neutral;

                _settings.m_Invulnerable = true;

                return _settings;
            }
        }
        /// <summary>
        /// Same as the left paddle except for the colour and the sign of the X offset (-4), which
        /// mirrors it.
        /// </summary>
        public static SpriteSettings PaddleSettings_Right
        {
            get
            {
                SpriteSettings _settings = new SpriteSettings(true);

                
                LaserSettings _laser = new LaserSettings();                
                _laser.m_length = 95f;
                _laser.m_thickness = 12f;
                
                _laser.m_ExteriorColor = Color.Crimson;

                _laser.m_angle = (float)(Math.PI / 2f);
                _laser.m_Centered = true;
                _laser.m_offset = new Vector3(-4f, 0f, 0f);

                _settings.m_LaserSettings = _laser;

                _settings.m_Damage = 0;

                _settings.m_SpriteType = SpriteType.Player;
                _settings.m_CollidesWith = SpriteType.Neutral;
                
                _settings.m_Invulnerable = true;

                return _settings;
            }
        }

        /// <summary>
        /// Pegs use the Ball model scaled to 0.75, with 50 default health and a white diffuse
        /// colour. As Asteroids colliding with Enemies, they pair with the ball template.
        /// </summary>
        public static SpriteSettings PegSettings
        {
            get
            {
                return new SpriteSettings(true)
                {
                    m_ModelPath = @"Models\Ball",
                    m_Scale = new Vector3(0.75f),
                    m_Radius = 30f,
                    m_DefaultHealth = 50,

                    m_diffuseColor = new Vector3(1f, 1f, 1f),

                    m_SpriteType = SpriteType.Asteroid,
                    m_CollidesWith = SpriteType.Enemy,
                    m_CollisionRectangle = new Rectangle(0, 0, 40, 40)
                };
            }
        }

        /// <summary>
        /// Blue and red bullets differ only in their particle settings path. Both are Player-typed
        /// weapons with radius 15 and a fire delay of 200, and they combine the Asteroid and Enemy
        /// flags with |.
        /// </summary>
        public static SpriteSettings BulletSettings_Blue
        {
            get
            {
                XMLParticles _particles = 
                    new XMLParticles(@".\ParticleSettings\FireballBlue", 1, true);

                SoundEffectSettings _ses = new SoundEffectSettings(@".\Audio\CannonClip", 0.1f, 0.25f, 0f);
                SoundEffectSettings _sed = new SoundEffectSettings(@".\Audio\LgExplodeClip", 0.2f, 1f, 0f);

                return new SpriteSettings(true)
                {
                    m_XMLParticles_Update = _particles,
                    m_ActivateSoundEffect = _ses,
                    m_DeActivateSoundEffect = _sed,
                    
                    m_Scale = new Vector3(1f),
                    m_Radius = 15f,
                    m_Damage = 10,
                    m_isWeapon = true,
                    
                    m_rotationSpeed = new Vector3(0f),
                    
                    m_SpriteType = SpriteType.Player,
                    m_CollidesWith = SpriteType.Asteroid | SpriteType.Enemy,
                    m_fireDelay = 200
                };
            }
        }
        /// <summary>
        /// Identical to the blue bullet except for the FireballRed particle path.
        /// </summary>
        public static SpriteSettings BulletSettings_Red
        {
            get
            {
                XMLParticles _particles = 
                    new XMLParticles(@".\ParticleSettings\FireballRed", 1, true);

                SoundEffectSettings _ses = new SoundEffectSettings(@".\Audio\CannonClip", 0.1f, 0.25f, 0f);
                SoundEffectSettings _sed = new SoundEffectSettings(@".\Audio\LgExplodeClip", 0.2f, 1f, 0f);

                return new SpriteSettings(true)
                {
                    m_XMLParticles_Update = _particles,
                    m_ActivateSoundEffect = _ses,
                    m_DeActivateSoundEffect = _sed,

                    m_Scale = new Vector3(1f),
                    m_Radius = 15f,
                    m_Damage = 10,
                    m_isWeapon = true,

                    m_rotationSpeed = new Vector3(0f),

                    m_SpriteType = SpriteType.Player,
                    m_CollidesWith = SpriteType.Asteroid | SpriteType.Enemy,
                    m_fireDelay = 200
                };
            }
        }

        /// <summary>
        /// Blasts differ from bullets in several ways: radius 30, a fire delay of 750, different
        /// sound clips, particles built with 5 and no third argument, and the name "Blaster".
        /// </summary>
        public static SpriteSettings BlastSettings_Blue
        {
            get
            {
                XMLParticles _particles = 
                    new XMLParticles(@".\ParticleSettings\BlueBlastball", 5);

                SoundEffectSettings _ses = new SoundEffectSettings(@".\Audio\RocketLaunchClip", 0.2f, 0.25f, 0f);
                SoundEffectSettings _sed = new SoundEffectSettings(@".\Audio\ExplosionClip1", 0.25f, 1f, 0f);
                
                return new SpriteSettings(true)
                {
                    m_name = "Blaster",
                    m_XMLParticles_Update = _particles,
                    m_ActivateSoundEffect = _ses,
                    m_DeActivateSoundEffect = _sed,

                    m_Scale = new Vector3(1f),
                    m_Radius = 30f,
                    m_Damage = 10,
                    m_isWeapon = true,

                    m_rotationSpeed = new Vector3(0f),

                    m_SpriteType = SpriteType.Player,
                    m_CollidesWith = SpriteType.Asteroid | SpriteType.Enemy,
                    m_fireDelay = 750
                };
            }
        }
        /// <summary>
        /// Identical to the blue blast except for the RedBlastball particle path.
        /// </summary>
        public static SpriteSettings BlastSettings_Red
        {
            get
            {
                XMLParticles _particles = 
                    new XMLParticles(@".\ParticleSettings\RedBlastball", 5);

                SoundEffectSettings _ses = new SoundEffectSettings(@".\Audio\RocketLaunchClip", 0.2f, 0.25f, 0f);
                SoundEffectSettings _sed = new SoundEffectSettings(@".\Audio\ExplosionClip1", 0.25f, 1f, 0f);
                return new SpriteSettings(true)
                {
                    m_name = "Blaster",
                    m_XMLParticles_Update = _particles,
                    m_ActivateSoundEffect = _ses,
                    m_DeActivateSoundEffect = _sed,

                    m_Scale = new Vector3(1f),
                    m_Radius = 30f,
                    m_Damage = 10,
                    m_isWeapon = true,

                    m_rotationSpeed = new Vector3(0f),

                    m_SpriteType = SpriteType.Player,
                    m_CollidesWith = SpriteType.Asteroid | SpriteType.Enemy,
                    m_fireDelay = 750
                };
            }
        }
    }
}
