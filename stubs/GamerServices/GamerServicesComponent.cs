// Stand-in for the console's XNA GamerServicesComponent: it attaches the virtual game pads, signs
// in one offline profile for pad One when the game initialises, and drives the pads every frame.
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Initialize()
        {
            base.Initialize();
            VirtualGamePads.Attach();
            SignedInGamer.SignIn(PlayerIndex.One);
        }

        public override void Update(GameTime gameTime)
        {
            VirtualGamePads.Update();
            Guide.mVisible = false;
            base.Update(gameTime);
        }
    }
}
