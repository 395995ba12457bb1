using Microsoft.Xna.Framework;

namespace SharedCode
{
    /// <summary>
    /// Bloom post-process slot in the component list. The game keeps it disabled, and it draws
    /// nothing over the frame, so the scene passes through unchanged.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        public BloomComponent(Game game)
            : base(game)
        {
        }
    }
}
