/*
 * Holds a fixed pool of fragment sprites of type T, sized once at construction and reused whenever
 * an owner breaks apart. SpawnFragments places a random number of Available fragments at the
 * owner's position with random size, speed and spin, and starts each one's activation timer.
 * Loading and drawing go either through one shared model or through an instance renderer that
 * draws the whole array in one call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MinMax = EZFX.SharedCode.MinMax;

namespace SharedCode
{
	public class SpriteFragmentsBase<T> where T : SpriteBase, ISpriteBase, new()
	{
		private static T GetNew()
		{
			return new T();
		}

		public MinMax m_numFragments;
		public SpriteSettings m_SpriteSettings;

		public SpriteBase[] m_sprites;
		public Texture2D m_modelTexture;
		public Model m_model;
		public InstanceRenderer m_InstanceRenderer;

		public SpriteFragmentsBase(
			int numOwners,
			MinMax numFragments,
			bool useInstanceRendering,
			SpriteSettings spriteSettings)
		{
			try
			{
				if (useInstanceRendering)
					m_InstanceRenderer = new InstanceRenderer();

				m_numFragments = numFragments;
				m_SpriteSettings = spriteSettings;

				// Random.Next excludes the upper bound, so min 3 and max 6 give 3 to 5 fragments
				// per owner. With 4 owners the pool holds 12 to 20 sprites, and it never grows.
				int fragmentsPerOwner = Shared.mRandom.Next(m_numFragments.minValue, m_numFragments.maxValue);
				m_sprites = new SpriteBase[fragmentsPerOwner * numOwners];

				for (int i = 0; i < m_sprites.Length; i++)
				{
					m_sprites[i] = SpriteFragmentsBase<T>.GetNew();
					m_sprites[i].ConstructorHelper(m_SpriteSettings);
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		public void LoadContent()
		{
			if (m_InstanceRenderer == null)
			{
				// An empty path leaves m_model null, and each sprite then receives null as its
				// model.
				if (m_SpriteSettings.m_ModelPath != "")
					m_model = Shared.Content.Load<Model>(m_SpriteSettings.m_ModelPath);

				for (int i = 0; i < m_sprites.Length; i++)
				{
					m_sprites[i].LoadContent(m_model);
				}
			}
			else
			{
				m_InstanceRenderer.LoadContent(m_SpriteSettings.m_ModelPath);
				for (int i = 0; i < m_sprites.Length; i++)
				{
					m_sprites[i].LoadContent(null);
				}
			}
		}
		public void Draw2DContent()
		{
			for (int i = 0; i < m_sprites.Length; i++)
			{
				m_sprites[i].Draw2DContent();
			}
		}
		public void Draw3DContent()
		{
			if (m_InstanceRenderer != null)
			{
				m_InstanceRenderer.Draw(ref m_sprites);
			}
			else
			for (int i = 0; i < m_sprites.Length; i++)
			{
				m_sprites[i].Draw3DContent(ref m_model);
			}
		}
		public void Update(TimeSpan elapsedTime)
		{
			for (int i = 0; i < m_sprites.Length; i++)
			{
				m_sprites[i].Update(elapsedTime);
			}
		}

		public void SpawnFragments(SpriteBase owner)
		{
			try
			{
				// A fresh count is drawn for each spawn. If fewer sprites are Available, only
				// those are used and the rest of the count is dropped.
				int fragmentsToSpawn = Shared.mRandom.Next(m_numFragments.minValue, m_numFragments.maxValue);

				for (int i = 0; i < m_sprites.Length; i++)
				{
					if (m_sprites[i].m_SpriteState == SpriteState.Available && fragmentsToSpawn > 0)
					{
						// The bounds passed are 0.15 and 0.65 times the owner's X scale, which is
						// 0.3 and 1.3 for an owner scale of 2.
						float scale = Shared.RandomF(owner.m_scale.X * .15f, owner.m_scale.X * .65f);

						m_sprites[i].m_position_cartesian = owner.m_position_cartesian;
						m_sprites[i].m_scale = new Vector3(scale);
						if (m_InstanceRenderer == null)
							m_sprites[i].SetCollisionDimensions(m_model);
						// Owner damage times the length of the owner's scale vector, truncated:
						// damage 10 with scale (1,1,1) gives 10 × 1.732 = 17.
						m_sprites[i].m_damage =
							(int)(owner.m_damage * owner.m_scale.Length());
						// Motion stays in the X-Y plane; the bounds for each axis are minus and
						// plus the fragment's configured velocity.
						m_sprites[i].m_velocity_cartesian =
							new Vector3(Shared.RandomF(-m_sprites[i].m_SpriteSettings.m_velocityValue,
								m_sprites[i].m_SpriteSettings.m_velocityValue),
								Shared.RandomF(-m_sprites[i].m_SpriteSettings.m_velocityValue,
								m_sprites[i].m_SpriteSettings.m_velocityValue), 0);
						m_sprites[i].m_rotationSpeed =
							new Vector3(Shared.RandomF(-.1f, .1f), Shared.RandomF(-.1f, .1f), 0);

						m_sprites[i].m_activateTimer.Start(Shared.mGameTime.TotalGameTime, 5);
						fragmentsToSpawn--;
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
	}
}
