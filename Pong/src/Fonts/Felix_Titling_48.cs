/*
 * Draws text from a single glyph texture with a SpriteBatch. Each character is looked up as a
 * fixed source rectangle, glyphs are laid out left to right, and '\n' starts a new line. The short
 * DrawText overloads fill missing arguments from the write-only Default properties and all end in
 * the full overload. That overload positions the glyphs, shifts them for centre or right
 * alignment, hands them to DrawTextToRender and returns a bounding rectangle sized by MeasureText.
 * DrawText must be called while the stored SpriteBatch is between Begin and End.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FontShared;

namespace Fonts
{
    public class Felix_Titling_48
    {
        #region Fields

        /// <summary>
        /// Glyph atlas that every rectangle from GetRectangle indexes into; it is the texture drawn
        /// for every character, so it must match the layout those rectangles describe.
        /// </summary>
        private Texture2D m_texture;

        #endregion

        #region Properties

        private Texture2D Texture
        {
            get { return m_texture; }
        }

        #region Defaults

        /// <summary>
        /// The Default properties are write-only. They take effect only through the shorter
        /// DrawText overloads, which read the backing fields below on each call, so a change
        /// applies from the next draw on.
        /// </summary>
        public Color DefaultColor
        {
            set { m_defaultcolor = value; }
        }
        public Align DefaultAlignment
        {
            set { m_defaultalign = value; }
        }        
        public Vector2 DefaultSize
        {
            set { m_defaultsize = value; }
        }
        public float DefaultRotation
        {
            set { m_defaultrotation = value; }
        }
        public float DefaultDepth
        {
            set { m_defaultdepth = value; }
        }
        public SpriteEffects DefaultSpriteEffects
        {
            set { m_defaulteffects = value; }
        }

        /// <summary>
        /// Values used when a DrawText overload omits the argument: white, unscaled (1,1), no
        /// rotation, depth 0, and the default values of Align and SpriteEffects.
        /// </summary>
        Color m_defaultcolor = Color.White;

        Vector2 m_defaultsize = new Vector2(1f, 1f);
        float m_defaultrotation;
        float m_defaultdepth;

        Align m_defaultalign;
        SpriteEffects m_defaulteffects;

        #endregion

        #endregion

        /// <summary>
        /// Extra textures that DrawTextToRender draws after the glyphs; it empties the list once
        /// they are drawn, so an entry is drawn by one DrawText call rather than every call.
        /// </summary>
        private List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();        
        /// <summary>
        /// Set only when the constructor receives a non-null texture; otherwise it stays null.
        /// </summary>
        private Texture2D m_defaultbackground;        

        /// <summary>
        /// Batch that every glyph is drawn into; when it is null, DrawTextToRender returns without
        /// drawing.
        /// </summary>
        private SpriteBatch m_spriteBatch;

        #region Constructors

        /// <summary>
        /// The SpriteBatch is passed by ref, but only the object it refers to is stored, so
        /// assigning a different batch to the caller's variable later does not reach this instance.
        /// </summary>
        public Felix_Titling_48(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;

            if (backgroundImage != null)
                m_defaultbackground = backgroundImage;
        }

        #endregion

        #region DrawText

        #region With Defaults

        /// <summary>
        /// Each overload adds one argument taken from the matching default field and forwards to
        /// the next, ending in the full overload; the bounding rectangle that overload returns is
        /// dropped along the way.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style)
        {
            DrawText(text, position, style, m_defaultcolor);
        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color)
        {
            DrawText(text, position, style, color, m_defaultalign);
        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align)
        {
            DrawText(text, position, style, color, align, m_defaultsize);
        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size)
        {
            DrawText(text, position, style, color, align, size, m_defaultrotation);
        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation)
        {
            DrawText(text, position, style, color, align, size, rotation, m_defaultdepth);
        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth)
        {
            DrawText(text, position, style, color, align, size, rotation, depth, m_defaulteffects);
        }
        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects)
        {
            // An empty offset array means no character gets an extra horizontal shift.
            DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[] { });
        }

        #endregion

        #region With All Settings

        /// <summary>
        /// Text must be non-null, since ToCharArray is called on it directly. XOffsets[i] is added
        /// after the i-th character of the whole string, counting spaces and newlines. A shorter
        /// array leaves the remaining characters without an extra offset, and surplus entries are
        /// ignored.
        /// </summary>
        public Rectangle DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets)
        {
            char[] textArray = text.ToCharArray();

            Vector2 _drawText = position;
            bool jumpLine = false;

            Vector2 _sizeScale = size;

            int firstChar = 0, lastChar = 0;

            //used if left, center or right aligned
            int shortestFirstChar = 0;
            // Largest absolute cursor X reached, including position.X, so alignment can measure
            // from the left edge to the right end of the widest line.
            int longestText = 0;

            //calc size of array in case " " (space) and "\n" (enter) get in the way
            int ArrayToRender_size = text.Replace("\n", "").Replace(" ", "").ToCharArray().Length;
            FontCharacter[] ArrayToRender = new FontCharacter[ArrayToRender_size];
            // ar_tr_index fills ArrayToRender, while charIndex counts every character and indexes
            // XOffsets.
            int ar_tr_index= 0, charIndex = 0;

            //put chars into an array
            foreach (char spot in textArray)
            {
                //get and set sourcerectangle 
                Rectangle _textureSpot = GetRectangle(style, spot);                
                // The rectangle is fetched for every character, newline and space included,
                // because the cursor advance below uses its width and, after a newline, its
                // height.
                if (spot == '\n')
                {
                    jumpLine = true;
                    //jump to next line
                }
                else if (spot == ' ')
                {
                    //don't do anything
                }
                else
                {
                    // Each glyph keeps the cursor position it had at this moment; alignment later
                    // shifts these stored positions rather than laying the text out again.
                    ArrayToRender[ar_tr_index]
                        = new FontCharacter(_textureSpot, _drawText, color, Vector2.One, _sizeScale, depth, rotation, effects);
                    ar_tr_index++;
                }


                // Advance by the scaled glyph width, truncated to whole pixels: 'a' is 53 wide, so
                // at size.X 1.5 the step is (int)79.5 = 79. A newline's rectangle is 0 wide and so
                // are unknown characters, so only their XOffsets entry, if any, moves the cursor.
                _drawText.X += (int)(_textureSpot.Width * size.X);
                if (XOffsets.Length > charIndex)
                    _drawText.X += XOffsets[charIndex];

                //store biggest length on line
                if (_drawText.X > longestText)
                {
                    // Checked after the advance, so longestText is the right edge of the line
                    // rather than the start of its last glyph.
                    longestText = (int)_drawText.X;
                }


                if (jumpLine)
                {
                    // The line step uses the newline's own rectangle height, scaled: at size.Y 1
                    // each '\n' moves the following glyphs 74 down and back to position.X.
                    _drawText.Y += (int)(_textureSpot.Height * size.Y);
                    _drawText.X = position.X;
                    jumpLine = false;
                }

                charIndex++;
            }

            // firstChar is always 0 here, so this pass finds the smallest X among all stored
            // glyphs, seeded by the first one. It stays 0 when nothing was stored. The result is
            // the left edge used for centring and for the returned rectangle.
            shortestFirstChar = 0;
            lastChar = 0;
            for (int i = 0; i < ArrayToRender.Length; i++)
            {
                //skip or select proper first char
                if (i >= firstChar)
                {
                    if (i == firstChar)
                    {
                        shortestFirstChar = (int)ArrayToRender[i].position.X;
                    }
                    //house keeping for end case
                    if (ArrayToRender[i].position.X < shortestFirstChar)
                    {
                        shortestFirstChar = (int)ArrayToRender[i].position.X;
                    }
                }
            }
            // This pass finds the smallest glyph Y, which becomes the top of the returned
            // rectangle; it is 0 when nothing was stored.
            int offsetY = 0;
            for (int i = 0; i < ArrayToRender.Length; i++)
            {
                //skip or select proper first char
                if (i >= firstChar)
                {
                    if (i == firstChar)
                    {
                        offsetY = (int)ArrayToRender[i].position.Y;
                    }
                    //house keeping for end case
                    if (ArrayToRender[i].position.Y < offsetY)
                    {
                        offsetY = (int)ArrayToRender[i].position.Y;
                    }
                    if (ArrayToRender[i].position.X > lastChar)
                    {
                        lastChar = (int)ArrayToRender[i].position.Y + (int)(ArrayToRender[i].sourceRect.Height * ArrayToRender[i].scale.Y);
                    }
                }
            }

            int offsetX = 0;
            switch (align)
            {
                // Centring shifts every glyph left by half the span from the leftmost glyph to the
                // widest line's end, using integer division. Example: position.X 100, "ab" at size
                // 1 gives longestText = 100 + 53 + 49 = 202 and offsetX = 51, so the glyphs run
                // from 49 to 151, centred on 100. All lines get the same shift.
                case Align.Center:
                    offsetX = (longestText - shortestFirstChar) / 2;
                    for (int i = 0; i < ArrayToRender.Length; i++)
                    {
                        //skip or select proper first char
                        if (i >= firstChar)
                        {
                            ArrayToRender[i].position.X -= offsetX;
                        }
                    }
                    break;
                case Align.Right:
                    // The offset is negative, so the widest line ends at position.X. With the same
                    // "ab" example, offsetX = 100 - 202 = -102, moving the glyphs to run from -2
                    // to 100; shorter lines keep their common start.
                    offsetX = ((int)position.X - longestText);

                    for (int i = 0; i < ArrayToRender.Length; i++)
                    {
                        //skip or select proper first char
                        if (i >= firstChar)
                        {
                            ArrayToRender[i].position.X += offsetX;
                        }
                    }
                    break;
                // For any other Align value, the glyphs stay where the cursor put them, starting
                // at position.X.
                default:
                    //no need to offset
                    break;
            }

            // Drawing happens before measuring, so the returned rectangle has no effect on what is
            // drawn; DrawTextToRender does not replace the array it receives by ref.
            DrawTextToRender(ref ArrayToRender);

            // MeasureText uses the same scale and offsets, so spaces count toward the width and a
            // trailing newline counts as an extra line. Only X and Y of the result come from the
            // aligned glyph positions.
            Vector2 sizeOfText = MeasureText(text, size, style, XOffsets);
            // The rectangle's X follows the alignment shift: centring moved the glyphs by
            // -offsetX, right alignment by +offsetX.
            return new Rectangle((align == Align.Right ? shortestFirstChar + offsetX : shortestFirstChar - offsetX), offsetY, (int)sizeOfText.X, (int)sizeOfText.Y);
        }

        #endregion

        #endregion

        #region Rasterizers

        /// <summary>
        /// Returns the glyph's source rectangle in the atlas for the single style, and every listed
        /// rectangle is 74 tall. Space and newline have entries so the layout can read their widths
        /// (24 and 0) and their line height. Unlisted characters and any other style give an empty
        /// rectangle.
        /// </summary>
        private Rectangle GetRectangle(FontStyle style, char a)
        {
            switch (style)
            {
                case FontStyle.Regular:
                    switch (a)
                    {
                        case (char)32: //space
                            return new Rectangle(0, 0, 24, 74);
                        case '\n': //new Line
                            return new Rectangle(0, 0, 0, 74);
                        case (char)97: //a
                            return new Rectangle(11, 0, 53, 74);
                        case (char)98: //b
                            return new Rectangle(114, 0, 49, 74);
                        case (char)99: //c
                            return new Rectangle(221, 0, 53, 74);
                        case (char)100: //d
                            return new Rectangle(323, 0, 59, 74);
                        case (char)101: //e
                            return new Rectangle(423, 0, 49, 74);
                        case (char)102: //f
                            return new Rectangle(526, 0, 49, 74);
                        case (char)103: //g
                            return new Rectangle(632, 0, 53, 74);
                        case (char)104: //h
                            return new Rectangle(736, 0, 49, 74);
                        case (char)105: //i
                            return new Rectangle(836, 0, 27, 74);
                        case (char)106: //j
                            return new Rectangle(937, 2, 27, 74);
                        case (char)107: //k
                            return new Rectangle(1043, 0, 57, 74);
                        case (char)108: //l
                            return new Rectangle(1144, 0, 49, 74);
                        case (char)109: //m
                            return new Rectangle(1247, 0, 63, 74);
                        case (char)110: //n
                            return new Rectangle(12, 79, 55, 74);

                        case (char)111: //o
                            return new Rectangle(114, 79, 61, 74);
                        case (char)112: //p
                            return new Rectangle(216, 79, 49, 74);
                        case (char)113: //q
                            return new Rectangle(324, 81, 65, 74);
                        case (char)114: //r
                            return new Rectangle(425, 79, 57, 74);
                        case (char)115: //s
                            return new Rectangle(529, 79, 35, 74);
                        case (char)116: //t
                            return new Rectangle(629, 79, 49, 74);
                        case (char)117: //u
                            return new Rectangle(736, 79, 49, 74);
                        case (char)118: //v
                            return new Rectangle(837, 79, 49, 74);
                        case (char)119: //w
                            return new Rectangle(940, 79, 71, 74);
                        case (char)120: //x
                            return new Rectangle(1042, 79, 51, 74);
                        case (char)121: //y
                            return new Rectangle(1144, 79, 49, 74);
                        case (char)122: //z
                            return new Rectangle(1249, 79, 51, 74);
                        //--------------------------------------

                        case (char)65: //A
                            return new Rectangle(11, 158, 53, 74);
                        case (char)66: //B
                            return new Rectangle(114, 158, 49, 74);
                        case (char)67: //C
                            return new Rectangle(220, 158, 55, 74);
                        case (char)68: //D
                            return new Rectangle(325, 158, 55, 74);
                        case (char)69: //E
                            return new Rectangle(423, 158, 49, 74);
                        case (char)70: //F
                            return new Rectangle(526, 158, 49, 74);
                        case (char)71: //G
                            return new Rectangle(632, 158, 53, 74);
                        case (char)72: //H
                            return new Rectangle(736, 158, 49, 74);
                        case (char)73: //I
                            return new Rectangle(836, 158, 27, 74);
                        case (char)74: //J
                            return new Rectangle(937, 160, 27, 74);
                        case (char)75: //K
                            return new Rectangle(1043, 158, 57, 74);
                        case (char)76: //L
                            return new Rectangle(1144, 158, 49, 74);
                        case (char)77: //M
                            return new Rectangle(1247, 158, 63, 74);
                        case (char)78: //N
                            return new Rectangle(13, 237, 55, 74);


                        case (char)79: //O
                            return new Rectangle(113, 237, 61, 74);
                        case (char)80: //P
                            return new Rectangle(216, 237, 49, 74);
                        case (char)81: //Q
                            return new Rectangle(324, 239, 65, 74);
                        case (char)82: //R
                            return new Rectangle(424, 237, 57, 74);
                        case (char)83: //S
                            return new Rectangle(529, 237, 35, 74);
                        case (char)84: //T
                            return new Rectangle(629, 237, 49, 74);
                        case (char)85: //U
                            return new Rectangle(736, 237, 49, 74);
                        case (char)86: //V
                            return new Rectangle(837, 237, 49, 74);
                        case (char)87: //W
                            return new Rectangle(940, 237, 71, 74);
                        case (char)88: //X
                            return new Rectangle(1042, 237, 51, 74);
                        case (char)89: //Y
                            return new Rectangle(1144, 237, 49, 74);
                        case (char)90: //Z
                            return new Rectangle(1249, 237, 51, 74);
                        //------------------------------------

                        case (char)48: //0
                            return new Rectangle(11, 316, 49, 74);
                        case (char)49: //1
                            return new Rectangle(111, 316, 33, 74);
                        case (char)50: //2
                            return new Rectangle(215, 316, 49, 74);
                        case (char)51: //3
                            return new Rectangle(320, 316, 49, 74);
                        case (char)52: //4
                            return new Rectangle(423, 316, 49, 74);
                        case (char)53: //5
                            return new Rectangle(526, 316, 49, 74);
                        case (char)54: //6
                            return new Rectangle(629, 316, 49, 74);
                        case (char)55: //7
                            return new Rectangle(732, 316, 49, 74);
                        case (char)56: //8
                            return new Rectangle(835, 316, 49, 74);
                        case (char)57: //9
                            return new Rectangle(938, 316, 49, 74);



                        case (char)44: //,
                            return new Rectangle(1041, 316, 49, 74);
                        case (char)46: //.
                            return new Rectangle(1144, 316, 33, 74);

                        case (char)47: // /
                            return new Rectangle(1240, 316, 49, 74);

                        case (char)59: //;  
                            return new Rectangle(7, 395, 33, 74);
                        case (char)39: //'
                            return new Rectangle(112, 395, 25, 74);
                        case (char)91: //[
                            return new Rectangle(216, 398, 35, 74);
                        case (char)93: //]
                            return new Rectangle(322, 397, 31, 74);
                        case (char)92: //\
                            return new Rectangle(418, 395, 41, 74);
                        case (char)96: //`
                            return new Rectangle(529, 392, 35, 74);

                        case (char)45: // -
                            return new Rectangle(629, 395, 49, 74);
                        case (char)61: // =  
                            return new Rectangle(732, 395, 49, 74);
                        case (char)60: // <
                            return new Rectangle(835, 395, 49, 74);
                        case (char)62: // >
                            return new Rectangle(938, 395, 49, 74);
                        case (char)63: // ?
                            return new Rectangle(1041, 395, 49, 74);
                        case (char)58: // :
                            return new Rectangle(1144, 395, 49, 74);
                        case (char)34: // "
                            return new Rectangle(1247, 395, 49, 74);

                        case (char)123: // {
                            return new Rectangle(11, 474, 49, 74);
                        case (char)125: // }
                            return new Rectangle(114, 474, 49, 74);
                        case (char)124: // |
                            return new Rectangle(214, 474, 29, 74);

                        case (char)126: // ~
                            return new Rectangle(320, 474, 49, 74);
                        case (char)33: // !
                            return new Rectangle(418, 474, 33, 74);
                        case (char)64: // @
                            return new Rectangle(531, 474, 59, 74);
                        case (char)35: // #
                            return new Rectangle(629, 474, 49, 74);
                        case (char)36: // $
                            return new Rectangle(729, 474, 49, 74);
                        case (char)37: // %
                            return new Rectangle(836, 474, 59, 74);

                        case (char)94: // ^
                            return new Rectangle(938, 474, 49, 74);
                        case (char)38: // &
                            return new Rectangle(1043, 474, 63, 74);
                        case (char)42: // *
                            return new Rectangle(1144, 474, 49, 74);
                        case (char)40: // (
                            return new Rectangle(1247, 474, 49, 74);

                        case (char)41: // )
                            return new Rectangle(11, 553, 49, 74);
                        case (char)95: // _
                            return new Rectangle(114, 553, 49, 74);

                        case (char)43: // +
                            return new Rectangle(217, 553, 49, 74);
                        
                        // Characters without an entry, such as tabs or letters outside this set,
                        // get a zero-size rectangle. DrawText still stores a glyph for them, but
                        // they add no width or height.
                        default:
                            return new Rectangle(0, 0, 0, 0); //rectangle.empty
                    }
                default:
                    return new Rectangle(0, 0, 0, 0);
            }
        }

        #endregion

        #region Text Scale/Measure

        /// <summary>
        /// Measures with no per-character offsets.
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style)
        {
            return MeasureText(text, scale, style, new int[] { });
        }
        /// <summary>
        /// The width is that of the widest line, and the height is one scaled line height per line,
        /// with each newline starting another line. Example at scale 1: "ab\nc" has a first line of
        /// 53 + 49 = 102 and a second of 53, so the result is (102, 148). Any exception, such as
        /// one from null text, returns the dimensions reached so far.
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 Dimensions = new Vector2();
            try
            {
                char[] textArray = text.ToCharArray();

                bool jumpLine = false;

                //used if left, center or right aligned
                float longestText = 0;


                int charIndex = 0;
                foreach (char spot in textArray)
                {
                    //get and set sourcerectangle 
                    Rectangle _textureSpot = GetRectangle(style, spot);

                    if (spot == '\n')
                    {
                        jumpLine = true;
                        //jump to next line
                    }
                    Dimensions.X += (int)(_textureSpot.Width * scale.X);
                    if(XOffsets.Length > charIndex) Dimensions.X += XOffsets[charIndex];

                    // Height comes from the first character with a non-zero height. An empty
                    // string therefore measures (0, 0), a string of only unknown characters keeps
                    // height 0, and "\n" alone measures 148 high.
                    if (Dimensions.Y == 0)
                    {
                        Dimensions.Y += (int)(_textureSpot.Height * scale.Y);
                    }
                    // Unlike in DrawText, the widest line is recorded only at a newline, so the
                    // last line is compared after the loop.
                    if (jumpLine)
                    {
                        //store biggest length on line
                        if (Dimensions.X > longestText)
                        {
                            longestText = Dimensions.X;
                        }
                        Dimensions.Y += (int)(_textureSpot.Height * scale.Y);
                        Dimensions.X = 0;
                        jumpLine = false;
                    }

                    charIndex++;
                }
                if (longestText > Dimensions.X)
                {
                    Dimensions.X = longestText;
                }
            }
            catch (System.Exception)
            {
                return Dimensions;
            }
            return Dimensions;
        }

        #endregion

        #region Sprite Render Calls
        /// <summary>
        /// Draws each stored glyph from the atlas with its own position, rotation, origin, scale,
        /// effects and depth, then draws and removes the queued backgrounds. Exceptions are caught
        /// and discarded, including the one SpriteBatch.Draw throws outside Begin/End, so a failure
        /// leaves the text partly or wholly undrawn.
        /// </summary>
        private void DrawTextToRender(ref FontCharacter[] characters)
        {
            try
            {
                // With nothing to draw, it returns without touching the batch. With a null batch,
                // it returns early and the queued backgrounds remain queued.
                if (characters.Length + m_backgroundImages.Count <= 0) return;
                if (m_spriteBatch == null) return;

                for (int i = 0; i < characters.Length; i++)
                {
                    m_spriteBatch.Draw(Texture, characters[i].position, characters[i].sourceRect, characters[i].color, characters[i].rotation, characters[i].origin, characters[i].scale, characters[i].effects, characters[i].layerDepth);
                }
                
                foreach (BackgroundsToRender backgrounds in m_backgroundImages)
                {
                    m_spriteBatch.Draw(backgrounds.texture, backgrounds.position, new Rectangle(0, 0, backgrounds.texture.Width, backgrounds.texture.Height), backgrounds.color, backgrounds.rotation, Vector2.One, SpriteEffects.None, backgrounds.layerDepth);
                }
                // The clear runs only after every draw succeeds; if a draw throws, the backgrounds
                // stay queued for the next call.
                m_backgroundImages.Clear();
            }
            catch (Exception)
            {
            }
        }

        #region Enums

        #region FontStyle

        /// <summary>
        /// Regular is the only style; GetRectangle returns an empty rectangle for any other value,
        /// such as one produced by a cast.
        /// </summary>
        public enum FontStyle
        {
            Regular,
        }

        #endregion
                
        #endregion

        #endregion

    }
}
