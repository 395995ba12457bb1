/*
 * Fixed pixel rectangles, each given as X, Y, width and height, that name regions of an image by a
 * readable field. The fields are public static and not readonly, so an assignment anywhere changes
 * the rectangle for every later reader in the program. The class holds only data and has no
 * methods.
 */
using Microsoft.Xna.Framework;

namespace ImageRectangles
{
    #region Pong

    public static class PongImages
    {
        public static Rectangle Player_BG = new Rectangle(7, 9, 192, 64);
        public static Rectangle MenuBar = new Rectangle(118, 484, 567, 45);
        public static Rectangle whiteBar = new Rectangle(2, 244, 1024, 20);
        public static Rectangle Player_Block = new Rectangle(1051, 10, 150, 400);
        public static Rectangle Background_Strip = new Rectangle(208, 13, 837, 39);
        public static Rectangle Background_Strip_Light = new Rectangle(209, 62, 837, 39);
        public static Rectangle PlayerRecordBox = new Rectangle(702, 488, 235, 85);
        public static Rectangle ScoreBG = new Rectangle(8, 486, 100, 53);
        public static Rectangle xboxboxart = new Rectangle(1218, 13, 219, 300);
        public static Rectangle WhiteBox = new Rectangle(7, 274, 1024, 200);
        public static Rectangle Player_BG_Black = new Rectangle(0, 166, 192, 64);
        public static Rectangle PlayerRecordBox_Black = new Rectangle(1218, 318, 235, 85);
        public static Rectangle MeterFG = new Rectangle(7, 121, 191, 32);
        public static Rectangle MeterBG = new Rectangle(2, 78, 191, 32);
        public static Rectangle TitleFinal3 = new Rectangle(211, 110, 736, 112);
    }
    #endregion
}
