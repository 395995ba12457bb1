/*
 * Holds the shared assets and sounds for one kind of sprite, all driven by a SpriteSettings
 * object. The constructor stores the settings and registers this manager with the shared collision
 * manager when one exists. LoadContent must then be called to fill the model, texture, animation,
 * sound and particle fields from the paths in those settings. OnSpriteActivate and
 * OnSpriteDeactivate play the loaded sounds with the settings' volume, pitch and pan, and do
 * nothing for a sound that was not loaded. Every method catches its exceptions and passes them to
 * Error.Write_Ex instead of throwing.
 */
#region Using
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedCode.Particles2D;
using EZFX.EZFX2D;
#endregion

namespace SharedCode
{
    public class SpriteManagerBase
    {
        #region Constructor stuff
        /// <summary>
        /// This flag is static, so it is shared by every manager; when true, LoadContent leaves all
        /// sound fields null, and the activate and deactivate methods then play nothing.
        /// </summary>
        public static bool mBypassSound = false;
        public Model m_model = null;
        public Texture2D m_modelTexture = null;
        public Texture2D m_animationTexture_Activate = null;
        public Texture2D m_animationTexture_Update = null;
        public Texture2D m_animationTexture_Deactivate = null;

        public SpriteSettings m_SpriteSettings;
        public ParticleSystem2D m_explosions = null;
        public ParticleEmitter2D m_ImpactParticles = null;
        #endregion

        #region Sounds
        public SoundEffect m_ActivateSound = null;
        public SoundEffect m_DeActivateSound = null;
        public SoundEffect m_ImpactSound = null;
        public SoundEffectInstance m_ImpactSoundInstance = null;
        #endregion

        public Acceleration m_Acceleration = new Acceleration();

        public int m_AllSpriteManagersIndex = -1;

        //model instance rendering
        public InstanceRenderer m_InstanceRenderer = null;

        public SpriteManagerBase(SpriteSettings spriteSettings)
        {
            try
            {
                m_SpriteSettings = spriteSettings;

                // With no collision manager yet, this instance is simply never registered;
                // construction still succeeds.
                if (Shared.mCollisionManager != null)
                {
                    Shared.mCollisionManager.AddSpriteManager(this);
                }
            }
            catch (Exception e)
            {
                // An exception here is only logged, so the object can still exist with
                // m_SpriteSettings set but without being registered.
                Error.Write_Ex(e);
            }
        }

        public virtual void LoadContent()
        {
            try
            {
                // An instance renderer whose model is not yet loaded loads the model path itself,
                // and m_model stays null. The else branch runs when there is no renderer, or when
                // the renderer already has its model, and then loads m_model directly.
                if (m_InstanceRenderer != null && m_InstanceRenderer.InstancedModel == null)
                {
                    m_InstanceRenderer.LoadContent(m_SpriteSettings.m_ModelPath);
                }
                else if (!String.IsNullOrEmpty(m_SpriteSettings.m_ModelPath))
                {
                    m_model = LoadedModels.Load(Shared.Content, m_SpriteSettings.m_ModelPath);
                    // The texture is taken from the first effect of the first mesh. It is stored
                    // only when non-null, so the texture-path fallback below still applies when
                    // the model carries no texture.
                    if (m_model != null && m_model.Meshes[0].Effects[0].Parameters["Texture"].GetValueTexture2D() != null)
                    {
                        m_modelTexture = m_model.Meshes[0].Effects[0].Parameters["Texture"].GetValueTexture2D();
                    }
                }
                // An explicit texture path is used only when the model supplied no texture, so a
                // model's own texture takes priority.
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_ModelTexturePath) && m_modelTexture == null)
                {
                    m_modelTexture = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_ModelTexturePath);
                }
                // Each animation texture is loaded on its own; an empty or null path leaves that
                // field null.
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_AnimationSettings_Activate.m_texturePath))
                {
                    m_animationTexture_Activate = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_AnimationSettings_Activate.m_texturePath);
                }
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_AnimationSettings_Update.m_texturePath))
                {
                    m_animationTexture_Update = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_AnimationSettings_Update.m_texturePath);
                }
                if (!String.IsNullOrEmpty(m_SpriteSettings.m_AnimationSettings_Deactivate.m_texturePath))
                {
                    m_animationTexture_Deactivate = Shared.Content.Load<Texture2D>(m_SpriteSettings.m_AnimationSettings_Deactivate.m_texturePath);
                }

                if (!mBypassSound)
                {
                    if (!String.IsNullOrEmpty(m_SpriteSettings.m_ActivateSoundEffect.FilePath))
                    {
                        m_ActivateSound = Shared.Content.Load<SoundEffect>(m_SpriteSettings.m_ActivateSoundEffect.FilePath);
                    }
                    if (!String.IsNullOrEmpty(m_SpriteSettings.m_DeActivateSoundEffect.FilePath))
                    {
                        m_DeActivateSound = Shared.Content.Load<SoundEffect>(m_SpriteSettings.m_DeActivateSoundEffect.FilePath);
                    }

                    // The impact sound is optional and is loaded only when the setting has a
                    // value. A single SoundEffectInstance is created with its volume, pitch and
                    // pan set once here, so later code can play it without passing them again.
                    if (m_SpriteSettings.m_ImpactSoundEffect != null)
                    {
                        m_ImpactSound = Shared.Content.Load<SoundEffect>(m_SpriteSettings.m_ImpactSoundEffect.Value.FilePath);
                        m_ImpactSoundInstance = m_ImpactSound.CreateInstance();
                        m_ImpactSoundInstance.Volume = m_SpriteSettings.m_ImpactSoundEffect.Value.Volume;
                        m_ImpactSoundInstance.Pitch = m_SpriteSettings.m_ImpactSoundEffect.Value.Pitch;
                        m_ImpactSoundInstance.Pan = m_SpriteSettings.m_ImpactSoundEffect.Value.Pan;
                    }
                }

                // The particle objects must be assigned before LoadContent runs, or they are
                // skipped; Initialize is called before LoadContent.
                if (m_explosions != null)
                {
                    m_explosions.Initialize();
                    m_explosions.LoadContent();
                }
                if (m_ImpactParticles != null)
                {
                    m_ImpactParticles.InitializeAndLoadContent(Shared.Content);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }

        /// <summary>
        /// The settings' volume, pitch and pan are passed on every call, because SoundEffect.Play
        /// starts a new playback each time rather than using a stored instance.
        /// </summary>
        public void OnSpriteActivate()
        {
            try
            {
                if (m_ActivateSound != null)
                {
                    m_ActivateSound.Play(m_SpriteSettings.m_ActivateSoundEffect.Volume,
                                         m_SpriteSettings.m_ActivateSoundEffect.Pitch,
                                         m_SpriteSettings.m_ActivateSoundEffect.Pan);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
        public void OnSpriteDeactivate()
        {
            try
            {
                if (m_DeActivateSound != null)
                {
                    m_DeActivateSound.Play(m_SpriteSettings.m_DeActivateSoundEffect.Volume,
                                           m_SpriteSettings.m_DeActivateSoundEffect.Pitch,
                                           m_SpriteSettings.m_DeActivateSoundEffect.Pan);
                }
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }


    }
}
