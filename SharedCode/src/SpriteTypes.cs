using System;
using Microsoft.Xna.Framework;

namespace SharedCode
{
    /// <summary>
    /// Marks a sprite class that can be pooled (SpriteFragmentsBase).
    /// </summary>
    public interface ISpriteBase
    {
    }

    /// <summary>
    /// Marks a class that manages a group of sprites.
    /// </summary>
    public interface ISpriteManagerBase
    {
    }

    /// <summary>
    /// Collision categories, combined as flags in SpriteSettings.m_CollidesWith.
    /// </summary>
    [Flags]
    public enum SpriteType
    {
        None = 0,
        Player = 1,
        Enemy = 2,
        Environment = 4,
        SceneSprite = 8,
        Neutral = 16,
        Asteroid = 32,
        WEAPON = 64,
    }

    /// <summary>
    /// Life cycle of a sprite. The zero value is the free state, so a new sprite is free.
    /// </summary>
    public enum SpriteState
    {
        Available = 0,
        Active = 1,
        Dead = 2,
        Queued = 3,
    }

    [Flags]
    public enum SpriteActions
    {
        None = 0,
    }

    public enum SeekType
    {
        None = 0,
        Nearest_Horizontal,
        Locked_Horizontal,
        Nearest_Both,
        Locked_Both,
    }

    /// <summary>
    /// Homing parameters: seeking starts once the sprite is m_ActivateDistance from its seek
    /// origin, and only targets within m_SeekProximity.X are taken.
    /// </summary>
    public struct SeekSettings
    {
        public SeekType m_SeekType;
        public float m_ActivateDistance;
        public Vector2 m_SeekProximity;
        public float m_SeekSpeed;
    }

    /// <summary>
    /// A sound asset and the volume, pitch and pan it is played with.
    /// </summary>
    public struct SoundEffectSettings
    {
        public string FilePath;
        public float Volume;
        public float Pitch;
        public float Pan;

        public SoundEffectSettings(string filePath, float volume, float pitch, float pan)
        {
            FilePath = filePath;
            Volume = volume;
            Pitch = pitch;
            Pan = pan;
        }
    }

    /// <summary>
    /// Per-manager ramp of a sprite's X speed: m_increment per frame up to m_max. An increment of
    /// 0 turns it off.
    /// </summary>
    public class Acceleration
    {
        public float m_increment;
        public float m_max;
    }
}
