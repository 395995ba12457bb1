using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SharedCode {
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameBase : Microsoft.Xna.Framework.Game {
        private const  int FixedDrawingWidth  = 1280;
        private const  int FixedDrawingHeight = 720;
        
        public         GraphicsDeviceManager                                                         graphics;
        
        
        public GameBase()
        : base() {
            // Must run before the back buffer is sized, because the preferred width and height are
            // read from the bounds set here.
            Shared.Bounds_Set(FixedDrawingWidth, FixedDrawingHeight);

            Content.RootDirectory   = "Content";

            graphics                      = new GraphicsDeviceManager(this);
            graphics.PreferMultiSampling  = true;
            graphics.PreferredBackBufferWidth    = Shared.mBounds2D_Screen.Width;
            graphics.PreferredBackBufferHeight   = Shared.mBounds2D_Screen.Height;
            
            Components.Add(new GamerServicesComponent(this));
            
            Shared.mGame = this;
            Shared.mCollisionManager = new CollisionManager();
            
            //---------------------------------------------------------------
            
            float lFOV              = (float)Math.PI / 4.0f;
            // Uses the fixed size rather than the window size, so the projection stays 1280/720 ≈
            // 1.78 whatever the real output is.
            float lAspect           = ((float)FixedDrawingWidth)/((float)FixedDrawingHeight);
            // The camera sits at z = 1000, inside the 10 to 10000 range, so geometry near the
            // origin is not clipped.
            float lZNearPlane       = 10.0f;
            float lZFarPlane        = 10000.0f;

            Shared.mZTranslation    = 130.0f;
            Shared.mCamera          = new Camera(lFOV, lAspect, lZNearPlane, lZFarPlane);

            Shared.mCamera.ViewPosition  = new Vector3(0.0f, 0.0f, 1000.0f);
            //---------------------------------------------------------------
            Shared.MatProj               = Shared.mCamera.Projection;
            Shared.MatView               = Shared.mCamera.View;
            // Spans 1280 by 720 units centred on the origin, so one unit matches one pixel of the
            // fixed screen. It uses the same depth range as the perspective camera.
            Shared.MatProj_Orthographic  = Matrix.CreateOrthographic(Shared.mBounds2D_Screen.Width, Shared.mBounds2D_Screen.Height, lZNearPlane, lZFarPlane);
            
            // Subscribed in the constructor so it is in place before the device is created; a
            // later subscription would not affect the first device.
            graphics.PreparingDeviceSettings  += new EventHandler<PreparingDeviceSettingsEventArgs>(GFX_PreparingDeviceSettings);
        }
        
        
        
        private void GFX_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e) {
            // Keeps back buffer contents when render targets are switched, instead of letting them
            // be discarded.
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage  = RenderTargetUsage.PreserveContents;
            // With PreferMultiSampling, 32 samples are asked for here; OpenGL drivers refuse that and
            // no device is created. 4 samples are widely offered.
            e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount  = 4;
        }
        
        
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            try {
                Shared.mSpriteBatch  = new SpriteBatch(GraphicsDevice);
                Debugging.LoadContent(Content);
                             
                // Any exception here goes to Error.Write_Ex and is not rethrown, so startup
                // carries on.
                base.LoadContent();
            } catch (Exception Ex) { Error.Write_Ex(Ex); }

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent() {
            base.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {
            Shared.FrameRate_Update(gameTime);

            KeyboardState lKBS  = Keyboard.GetState();

            // Only player one's Back button or the keyboard's Escape key ends the game.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || lKBS.IsKeyDown(Keys.Escape))
                this.Exit();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            Shared.FrameRate_Draw();
            base.Draw(gameTime);
        }
    }
}
