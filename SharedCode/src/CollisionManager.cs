/*
 * Keeps a registry of every sprite and sprite manager, and tells each one its list index when it
 * is added so it can be looked up by number later. Each call to Update runs collision detection
 * among the active sprites. It tests ordered pairs against each sprite's collision mask and a
 * per-target delay, lets both sprites handle the hit, and then frees dead or off-screen sprites.
 * The static predicates and Find methods select sprites by state, type or weapon flag for other
 * callers. Errors throughout are logged and swallowed, so a failing call returns false, null or an
 * empty list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
	public class CollisionManager
	{
		/// <summary>
		/// Minimum gap, in whatever units Shared.SubtractTime returns, that must pass after a
		/// sprite's last impact before it can be hit again; it is 1 by default.
		/// </summary>
		private int m_collisionDelay = 1;
		/// <summary>
		/// Holds every sprite ever added, in insertion order. No method here removes entries, so an
		/// index stored on a sprite stays valid.
		/// </summary>
		private List<SpriteBase> m_AllSprites =
			new List<SpriteBase>();
		private List<SpriteManagerBase> m_AllManagers =
			new List<SpriteManagerBase>();

		/// <summary>
		/// Each read runs FindAll, so every call returns a new list filtered to Active sprites.
		/// </summary>
		public List<SpriteBase> ActiveSprites
		{
			get { return m_AllSprites.FindAll(Predicate_FindActiveSprites); }
		}
		public int CollisionDelay
		{
			get { return m_collisionDelay; }
			set { m_collisionDelay = value; }
		}
		public string Statistics
		{
			get { return m_AllSprites.FindAll(Predicate_FindActiveSprites).Count + " of " + m_AllSprites.Count; }
		}

		public CollisionManager()
		{
		}

		public void AddSpriteBase(SpriteBase sprite)
		{
			try
			{
				m_AllSprites.Add(sprite);
				// The new sprite sits in the last slot, so after three adds it gets index 2;
				// GetSpriteBase looks sprites up by this number.
				sprite.m_AllSpritesIndex = m_AllSprites.Count - 1;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		/// <summary>
		/// Gives null through the out parameter for any index below zero or past the end, instead
		/// of throwing.
		/// </summary>
		public void GetSpriteBase(int AllSpritesIndex, out SpriteBase sprite)
		{
			if (AllSpritesIndex < 0 || AllSpritesIndex >= m_AllSprites.Count)
			{
				sprite = null;
				return;
			}

			sprite = m_AllSprites[AllSpritesIndex];
		}
		public SpriteBase GetSpriteBase(int AllSpritesIndex)
		{
			if (AllSpritesIndex < 0 || AllSpritesIndex >= m_AllSprites.Count)
			{
				return null;
			}
			return m_AllSprites[AllSpritesIndex];
		}

		public void AddSpriteManager(SpriteManagerBase manager)
		{
			try
			{
				m_AllManagers.Add(manager);
				manager.m_AllSpriteManagersIndex = m_AllManagers.Count - 1;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public void GetSpriteManagerBase(int AllSpriteManagersIndex,
			out SpriteManagerBase manager)
		{
			if (AllSpriteManagersIndex < 0 || AllSpriteManagersIndex >= m_AllManagers.Count)
			{
				manager = null;
				return;
			}

			manager = m_AllManagers[AllSpriteManagersIndex];
		}
		public SpriteManagerBase GetSpriteManagerBase(int AllSpriteManagersIndex)
		{
			if (AllSpriteManagersIndex < 0 || AllSpriteManagersIndex >= m_AllManagers.Count)
			{
				return null;
			}

			return m_AllManagers[AllSpriteManagersIndex];
		}

		/// <summary>
		/// Returns true when the sprite touches another active sprite whose runtime class name
		/// matches its own; only the short type name is compared. It stops at the first hit, and
		/// returns false when nothing is hit or an exception is logged.
		/// </summary>
		public bool CollidesWithSibling(SpriteBase spriteSource)
		{
			try
			{
				List<SpriteBase> sprites = ActiveSprites;

				SpriteBase[] array;
				SpriteBase.ConvertSpriteBaseListToArray(ref sprites, out array);

				for (int i = 0; i < array.Length; i++)
				{
					// object.Equals keeps the sprite from matching itself, and the cheaper state
					// and type checks run before Collide.
					if (array[i].m_SpriteState == SpriteState.Active && !object.Equals(spriteSource, array[i]) &&
						spriteSource.GetType().Name == array[i].GetType().Name && spriteSource.Collide(array[i]))
					{
						return true;
					}
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}

		public void Update()
		{
			try
			{
				// Only active sprites whose collision mask ranks above None take part. FindAll
				// fixes the list, so sprites activated during this pass wait for the next call.
				List<SpriteBase> sprites =
				m_AllSprites.FindAll(Predicate_FindCollidableActiveSprites);

				SpriteBase[] array;
				SpriteBase.ConvertSpriteBaseListToArray(ref sprites, out array);

				for (int i = 0; i < array.Length; i++)
				{
					// Each pair is checked in both orders, so a mutual collision is handled twice
					// per frame, once from each side. A sprite is never tested against itself.
					if (array[i].m_SpriteState == SpriteState.Active)
					for (int j = 0; j < array.Length; j++)
					{
						// State is read again inside the loop, so if handling an earlier hit
						// changes a sprite's state, later pairs skip that sprite.
						if (j != i && array[j].m_SpriteState == SpriteState.Active)
						{
							// Every bit of j's type must be set in i's mask: with i's mask
							// Enemy|Environment, an Enemy j passes and a Player j fails.
							if ((array[i].m_SpriteSettings.m_CollidesWith & array[j].m_SpriteSettings.m_SpriteType) == array[j].m_SpriteSettings.m_SpriteType)
								{
									if (array[i].Collide(array[j]))
									{
										// Only j's impact time is checked. A zero time marks a
										// sprite that has never been hit, which passes at once.
										if (array[j].m_LastImpact == TimeSpan.Zero ||
											Shared.SubtractTime(Shared.mGameTime.TotalGameTime, array[j].m_LastImpact) > m_collisionDelay)
										{
											// Each side receives the other sprite plus its own
											// mask; the reverse order (j, i) is tested separately
											// in the same loop.
											array[i].HandleCollision(array[j], array[i].m_SpriteSettings.m_CollidesWith);
											array[j].HandleCollision(array[i], array[j].m_SpriteSettings.m_CollidesWith);
										}
									}
								}
						}
					}
				}

				// This runs after every pair is handled, so a sprite freed here still took part in
				// this frame's collisions.
				CleanupSprites();
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		public void CleanupSprites()
		{
			try
			{
				// FindAll is used only to visit each sprite. The predicate frees the matching ones
				// and returns false, so the result list is empty and is dropped.
				m_AllSprites.FindAll(Predicate_ResetInactiveSprites);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public void ResetAllSprites()
		{
			try
			{
				m_AllSprites.FindAll(Predicate_ResetAllSprites);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		/// <summary>
		/// Frees a sprite that is Dead, or one that is Active, outside the screen bounds and not
		/// allowed out of bounds. It always returns false so it can act as a visitor.
		/// </summary>
		public static bool Predicate_ResetInactiveSprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteState == SpriteState.Dead ||
					(!sprite.m_SpriteSettings.m_AllowSpriteToExistOutOfBounds &&
					sprite.m_SpriteState == SpriteState.Active && !sprite.IsSpriteInBounds3D(Shared.mBounds3D_Screen_Cartesian)))
					sprite.Free();
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_ResetAllSprites(SpriteBase sprite)
		{
			try
			{
				sprite.Free();
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			
			return false;
		}
		/// <summary>
		/// Weapons are excluded even when their type is Enemy; the Environment and Player
		/// predicates below follow the same rule.
		/// </summary>
		public static bool Predicate_FindEnemySprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteSettings.m_SpriteType == SpriteType.Enemy
					&& !sprite.m_SpriteSettings.m_isWeapon)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindEnvironmentSprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteSettings.m_SpriteType == SpriteType.Environment
					&& !sprite.m_SpriteSettings.m_isWeapon)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindPlayerSprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteSettings.m_SpriteType == SpriteType.Player
					&& !sprite.m_SpriteSettings.m_isWeapon)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindAvailableSprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteState == SpriteState.Available)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindQueuedSprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteState == SpriteState.Queued)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindActiveSprites(SpriteBase sprite)
		{
			try
			{
				if (sprite.m_SpriteState == SpriteState.Active)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindCollidableActiveSprites(SpriteBase sprite)
		{
			try
			{
				// This is an enum comparison, so a mask equal to None keeps the sprite out of the
				// collision pass.
				if (sprite.m_SpriteState == SpriteState.Active
					&& sprite.m_SpriteSettings.m_CollidesWith > SpriteType.None)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}
		public static bool Predicate_FindDeadSprites(SpriteBase sprite)
		{
			try
			{
				return sprite.m_SpriteState == SpriteState.Dead;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return false;
		}

		/// <summary>
		/// Returns sprites in the given state with the same runtime class name, excluding
		/// spriteToMatch itself. On an exception it returns the empty list created at the start.
		/// </summary>
		public List<SpriteBase> FindAllSiblingSprites(SpriteBase spriteToMatch, SpriteState state)
		{
			List<SpriteBase> foundSprites = new List<SpriteBase>();

			try
			{
				foundSprites = m_AllSprites.FindAll(
					delegate(SpriteBase sprite)
					{
						if (sprite.GetType().Name == spriteToMatch.GetType().Name &&
							sprite.m_SpriteState == state)
						{
							if (!sprite.Equals(spriteToMatch))
								return true;
						}
						return false;
					}
				);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return foundSprites;
		}
		/// <summary>
		/// Tests in the opposite direction from Update: it returns active non-weapon sprites whose
		/// own mask covers spriteToMatch's type, that is, the sprites that would react to
		/// spriteToMatch.
		/// </summary>
		public List<SpriteBase> FindAllCollidableActiveSprites(SpriteBase spriteToMatch)
		{
			List<SpriteBase> foundSprites = new List<SpriteBase>();

			try
			{
				foundSprites = m_AllSprites.FindAll(
					delegate(SpriteBase sprite)
					{
						if (sprite.m_SpriteState == SpriteState.Active
							&& !sprite.m_SpriteSettings.m_isWeapon
							&&
							(
							(sprite.m_SpriteSettings.m_CollidesWith & spriteToMatch.m_SpriteSettings.m_SpriteType)
								== spriteToMatch.m_SpriteSettings.m_SpriteType)
							)
						{
							if (!sprite.Equals(spriteToMatch))
								return true;
						}
						return false;
					}
				);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return foundSprites;
		}
		/// <summary>
		/// Here the sprite's type must be a subset of the given type, so passing Enemy|Player
		/// returns both enemies and players.
		/// </summary>
		public List<SpriteBase> FindAllActiveSpritesWithType(SpriteType type, bool IgnoreWeapons)
		{
			List<SpriteBase> foundSprites = new List<SpriteBase>();

			try
			{
				foundSprites = m_AllSprites.FindAll(
					delegate(SpriteBase sprite)
					{
						if (sprite.m_SpriteState == SpriteState.Active)
						{
							if (IgnoreWeapons ? !sprite.m_SpriteSettings.m_isWeapon : true)
								return (sprite.m_SpriteSettings.m_SpriteType & type) == sprite.m_SpriteSettings.m_SpriteType;
						}
						return false;
					}
				);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}

			return foundSprites;
		}
	}
}
