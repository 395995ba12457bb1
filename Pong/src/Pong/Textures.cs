/*
 * Loads the game's textures into public static fields that other code reads directly, so
 * LoadContent has to run first. These include one image per controller button, stick, trigger and
 * D-pad arrow. All loads run in order inside one try block. The first one that throws is logged,
 * and that field and every later one keep their previous value, which is null on a first call.
 * Calling the method again reassigns every field from Shared.Content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedCode;
using System;

namespace Pong
{
    public class Textures
    {
        public static Texture2D mCopyright;
        public static Texture2D mSideMenuBG;
        public static Texture2D mCPUIcon;
        public static Texture2D mPongImages;
        public static Texture2D mLucidLogo;
        public static Texture2D mPaddleBG;
        public static Texture2D m_CTRL_A;
        public static Texture2D m_CTRL_B;
        public static Texture2D m_CTRL_X;
        public static Texture2D m_CTRL_Y;
        public static Texture2D m_CTRL_DPad;
        public static Texture2D m_CTRL_Thumbstick_Left;
        public static Texture2D m_CTRL_Thumbstick_Right;
        public static Texture2D m_CTRL_Trigger_Left;
        public static Texture2D m_CTRL_Trigger_Right;
        public static Texture2D m_CTRL_Start;
        public static Texture2D m_CTRL_Back;
        public static Texture2D m_CTRL_DPad_Right;
        public static Texture2D m_CTRL_DPad_Left;
        public static Texture2D m_CTRL_DPad_Up;
        public static Texture2D m_CTRL_DPad_Down;

        public static void LoadContent()
        {
            try
            {
                // The first six paths use backslashes and the controller paths use forward
                // slashes. Each string is passed to Shared.Content.Load unchanged.
                mCopyright = Shared.Content.Load<Texture2D>(@"Textures\Copyright");
                mSideMenuBG = Shared.Content.Load<Texture2D>(@"Textures\SideMenu");
                mCPUIcon = Shared.Content.Load<Texture2D>(@"Textures\CPUIcon");
                mPongImages = Shared.Content.Load<Texture2D>(@"Textures\PongImages");
                mLucidLogo = Shared.Content.Load<Texture2D>(@"Textures\lucid2");
                mPaddleBG = Shared.Content.Load<Texture2D>(@"Textures\paddlebg");

                //ctrl pics
                m_CTRL_A = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerButtonA");
                m_CTRL_B = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerButtonB");
                m_CTRL_X = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerButtonX");
                m_CTRL_Y = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerButtonY");
                m_CTRL_DPad = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerDPad");
                m_CTRL_Thumbstick_Left = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerLeftThumbstick");
                m_CTRL_Thumbstick_Right = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerRightThumbstick");
                m_CTRL_Start = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerStart");
                m_CTRL_Back = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerBack");
                m_CTRL_DPad_Right = Shared.Content.Load<Texture2D>(@"Textures/Controller/DPadArrow_Right");
                m_CTRL_DPad_Left = Shared.Content.Load<Texture2D>(@"Textures/Controller/DPadArrow_Left");
                m_CTRL_DPad_Up = Shared.Content.Load<Texture2D>(@"Textures/Controller/DPadArrow_Up");
                m_CTRL_DPad_Down = Shared.Content.Load<Texture2D>(@"Textures/Controller/DPadArrow_Down");
                // The triggers are declared before Start and Back but loaded last, so a failure
                // anywhere earlier in the list leaves both of them unassigned.
                m_CTRL_Trigger_Left = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerLeftTrigger");
                m_CTRL_Trigger_Right = Shared.Content.Load<Texture2D>(@"Textures/Controller/xboxControllerRightTrigger");
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller gets no sign of a failed load apart
                // from the logged error and the unassigned fields.
                Error.Write_Ex(ex);
            }
        }
    }
}
