using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;

namespace FontShared
{
    /// <summary>
    /// A single glyph queued for drawing, holding every SpriteBatch.Draw argument it needs.
    /// </summary>
    struct FontCharacter
    {
        public Rectangle sourceRect;
        public Vector2 position;
        public Color color;
        public float layerDepth;
        public float rotation;
        public Vector2 origin;
        public Vector2 scale;
        public SpriteEffects effects;

        /// <summary>
        /// This struct holds a letter that needs to be rendered. All of its properties are pre-computed upon creation.
        /// </summary>
        /// <param name="sourceRect">The source rectangle</param>
        /// <param name="position">The position to draw at</param>
        /// <param name="color">The color to colorize the sprite</param>
        /// <param name="origin">The offset</param>
        /// <param name="scale">The scale</param>
        /// <param name="layerDepth">0f == draw ontop of all layers. 1f == draw behind all layers</param>
        public FontCharacter(Rectangle sourceRect, Vector2 position, Color color, Vector2 origin, Vector2 scale, float layerDepth, float rotation, SpriteEffects effects)
        {
            this.sourceRect = sourceRect;
            this.position = position;
            this.color = color;
            this.origin = origin;
            this.scale = scale;
            this.layerDepth = layerDepth;
            this.rotation = rotation;
            this.effects = effects;
        }
    }
    /// <summary>
    /// A background texture queued for drawing at a destination rectangle, with its tint, scale,
    /// rotation and layer depth.
    /// </summary>
    struct BackgroundsToRender
    {
        public Texture2D texture;
        public Rectangle position;
        public Color color;
        public float scale;
        public float rotation;
        public float layerDepth;

        /// <summary>
        /// The depth argument is stored in layerDepth.
        /// </summary>
        public BackgroundsToRender(Texture2D texture, Rectangle position, Color color, float scale, float rotation, float depth)
        {
            this.color = color;
            this.position = position;
            this.scale = scale;
            this.texture = texture;
            this.rotation = rotation;
            this.layerDepth = depth;
        }
    }
}
