using System;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode.Texture2DEffects
{
    /// <summary>
    /// 2D refraction shader, loaded like NormalMapping's. A missing effect is only logged.
    /// </summary>
    public class Refraction
    {
        Effect refractionEffect;

        public void LoadContent()
        {
            try
            {
                refractionEffect = Shared.Content.Load<Effect>(@"Texture2DEffects\refraction");
            }
            catch (Exception e)
            {
                Error.Write_Ex(e);
            }
        }
    }
}
