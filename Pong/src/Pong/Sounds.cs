/*
 * Loads seven sound effects through Shared.Content into public static fields that other code reads
 * directly, so LoadContent must run before any of them is played. The first failed load is logged
 * and ends the method, which leaves that field and those after it unassigned (null on a first
 * call).
 */
using Microsoft.Xna.Framework.Audio;
using SharedCode;
using System;

namespace Pong
{
    public class Sounds
    {
        public static SoundEffect mCannonClip;
        public static SoundEffect mMenuSwitch;
        public static SoundEffect mMenuSwitchSmall;
        public static SoundEffect mMenuForward;
        public static SoundEffect mBeepLow;
        public static SoundEffect mBeepHigh;
        public static SoundEffect mScrollingText;

        
        public static void LoadContent()
        {
            try
            {
                mCannonClip = Shared.Content.Load<SoundEffect>(@".\Audio\CannonClip");
                mMenuSwitch = Shared.Content.Load<SoundEffect>(@".\Audio\MenuSwitch");
                // Asset names need not match field names: mMenuSwitchSmall comes from CardSelect
                // and mMenuForward from SmExplode.
                mMenuSwitchSmall = Shared.Content.Load<SoundEffect>(@".\Audio\CardSelect");
                mMenuForward = Shared.Content.Load<SoundEffect>(@".\Audio\SmExplode");
                mBeepLow = Shared.Content.Load<SoundEffect>(@".\Audio\Beep Low");
                mBeepHigh = Shared.Content.Load<SoundEffect>(@".\Audio\Beep High");
                mScrollingText = Shared.Content.Load<SoundEffect>(@".\Audio\ScrollingTextTone");
            }

            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
    }
}
