/*
 * A sprite that fades in colour as it takes hits and is deactivated once its health reaches zero;
 * Reset marks it Available again, and Start places and activates it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SharedCode;
using SharedCode.Particles2D;
using SharedCode.Weapons;

namespace Pong {
    public class Peg : SpriteBase {

        public Peg(SpriteSettings spriteSettings, SpriteManagerBase manager)
            : base(spriteSettings, manager) {

        }
        public override void HandleCollision(SpriteBase collidedSprite, SpriteType collidesWith) {
            base.HandleCollision(collidedSprite, collidesWith);

            // Both values are cast to float so the ratio is not cut to 0 by integer division.
            // Example: health 3 of 4 gives 0.75, so the diffuse Y and Z drop to 0.75 while X is
            // unchanged.
            float percentHealth = (float)m_health / (float)m_SpriteSettings.m_DefaultHealth;
            m_diffuseColor.Y = percentHealth;
            m_diffuseColor.Z = percentHealth;

            if (m_health <= 0) {
                DeactivateSpriteBase(false);
            }
        }
        public void Reset() {
            m_SpriteState = SpriteState.Available;
        }
        public void Start(Vector3 position) {
            m_position_cartesian = position;
            Activate();
        }
    }
}
