using Microsoft.Xna.Framework.Graphics;

namespace EZFX.EZFX2D
{
    /// <summary>
    /// Blend mode a ParticleSettings asset carries (the XNA 3.1 values); mapped to a BlendState where a batch begins.
    /// </summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public static class SpriteBlendModeExtensions
    {
        /// <summary>
        /// XNA 3.1 blended straight alpha, so AlphaBlend maps to NonPremultiplied.
        /// </summary>
        public static BlendState ToBlendState(this SpriteBlendMode mode)
        {
            switch (mode)
            {
                case SpriteBlendMode.None:
                    return BlendState.Opaque;
                case SpriteBlendMode.Additive:
                    return BlendState.Additive;
                default:
                    return BlendState.NonPremultiplied;
            }
        }
    }
}
