/*
 * Lays out and draws text from one glyph texture for a single font. Each shorter DrawText overload
 * fills one missing argument from a default field and passes it on, ending in the full overload.
 * The full overload looks up each character's source rectangle with GetRectangle and places glyphs
 * left to right, breaking lines on '\n'. It then shifts them for centre or right alignment and
 * hands them to DrawTextToRender, which draws onto the SpriteBatch given to the constructor.
 * MeasureText applies the same advance rules without drawing, and the full DrawText uses it for
 * the size of the rectangle it returns. The Default* setters change the values that later short
 * overloads pass on.
 */
namespace Fonts
{
    using FontShared;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public class Lucida_Console_20
    {
        private Texture2D m_texture;
        private Align m_defaultalign;
        private float m_defaultrotation;
        private float m_defaultdepth;
        private SpriteEffects m_defaulteffects;
        /// <summary>
        /// Queued backgrounds are drawn after the glyphs in DrawTextToRender and the list is then
        /// cleared, so each entry is drawn once.
        /// </summary>
        private List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();
        private Texture2D m_defaultbackground;
        private Color m_defaultcolor = Color.White;
        /// <summary>
        /// Scale factor. At (1,1) glyphs draw at their texture size, so a regular glyph advances 19
        /// pixels and a line is 27 pixels tall.
        /// </summary>
        private Vector2 m_defaultsize = new Vector2(1f, 1f);
        private SpriteBatch m_spriteBatch;

        /// <summary>
        /// The batch arrives by ref, but only its current reference is copied into m_spriteBatch.
        /// Pointing the caller's variable at another batch later does not change where this font
        /// draws. A null batch is accepted, and DrawTextToRender then draws nothing.
        /// </summary>
        public Lucida_Console_20(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
        {
            this.m_texture = texture;
            this.m_spriteBatch = spriteBatch;
            if (backgroundImage != null)
            {
                this.m_defaultbackground = backgroundImage;
            }
        }

        /// <summary>
        /// Each shorter overload forwards to the next longer one, taking the missing argument from
        /// the matching default field. A change made through a Default* setter therefore affects
        /// only calls that omit that argument.
        /// </summary>
        public void DrawText(string text, Vector2 position, FontStyle style)
        {
            this.DrawText(text, position, style, this.m_defaultcolor);
        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color)
        {
            this.DrawText(text, position, style, color, this.m_defaultalign);
        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align)
        {
            this.DrawText(text, position, style, color, align, this.m_defaultsize);
        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size)
        {
            this.DrawText(text, position, style, color, align, size, this.m_defaultrotation);
        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation)
        {
            this.DrawText(text, position, style, color, align, size, rotation, this.m_defaultdepth);
        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth)
        {
            this.DrawText(text, position, style, color, align, size, rotation, depth, this.m_defaulteffects);
        }

        public void DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects)
        {
            // A one-element array holds a single zero, so no character gets an extra advance.
            this.DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[1]);
        }

        /// <summary>
        /// Returns the screen rectangle of the drawn text. XOffsets adds extra pixels after the
        /// character at the same index in text, counting spaces and newlines. Indexes past the
        /// array's end add nothing.
        /// </summary>
        public Rectangle DrawText(string text, Vector2 position, FontStyle style, Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, int[] XOffsets)
        {
            char[] chArray = text.ToCharArray();
            Vector2 cursor = position;
            bool newLine = false;
            Vector2 scale = size;
            int startIndex = 0;
            int maxX = 0;
            // One slot is needed per glyph to draw. Spaces and newlines move the pen but never get
            // a FontCharacter, so "A B\nC" needs 3 slots.
            int charCount = text.Replace("\n", "").Replace(" ", "").ToCharArray().Length;
            FontCharacter[] characters = new FontCharacter[charCount];
            int charIndex = 0;
            int drawnCount = 0;
            foreach (char ch in chArray)
            {
                // A character missing from the table gets an all-zero rectangle. It then adds no
                // advance but still fills a slot.
                Rectangle rectangle = this.GetRectangle(style, ch);
                if (ch == '\n')
                {
                    newLine = true;
                }
                else if (ch != ' ')
                {
                    // The glyph keeps the pen position from before this character's advance.
                    characters[drawnCount] = new FontCharacter(rectangle, cursor, color, Vector2.One, scale, depth, rotation, effects);
                    drawnCount++;
                }
                // The advance is truncated to whole pixels after scaling: width 19 at size.X 1.5
                // gives 28.5, so the pen moves 28.
                cursor.X += (int) (rectangle.Width * size.X);
                if (XOffsets.Length > charIndex)
                {
                    cursor.X += XOffsets[charIndex];
                }
                // maxX ends as the rightmost pen position over all lines, the right edge of the
                // widest line in screen coordinates. The alignment step shifts by it.
                if (cursor.X > maxX)
                {
                    maxX = (int) cursor.X;
                }
                // The break comes after the '\n' advance, which has width 0, so the next glyph
                // starts at position.X one line lower. The line step is the '\n' rectangle's
                // height of 27 scaled by size.Y.
                if (newLine)
                {
                    cursor.Y += (int) (rectangle.Height * size.Y);
                    cursor.X = position.X;
                    newLine = false;
                }
                charIndex++;
            }
            // startIndex stays 0, so the loops below look at every glyph. With no glyphs, minX and
            // minY stay 0.
            int minX = 0;
            int minY = 0;
            int maxY = 0;
            int offset = 0;
            // minX becomes the smallest X of any glyph.
            for (int i = 0; i < characters.Length; i++)
            {
                if (i >= startIndex)
                {
                    if (i == startIndex)
                    {
                        minX = (int) characters[i].position.X;
                    }
                    if (characters[i].position.X < minX)
                    {
                        minX = (int) characters[i].position.X;
                    }
                }
            }
            // minY becomes the smallest Y of any glyph, the top of the first line that holds a
            // glyph.
            for (int i = 0; i < characters.Length; i++)
            {
                if (i >= startIndex)
                {
                    if (i == startIndex)
                    {
                        minY = (int) characters[i].position.Y;
                    }
                    if (characters[i].position.Y < minY)
                    {
                        minY = (int) characters[i].position.Y;
                    }
                    if (characters[i].position.Y > maxY)
                    {
                        maxY = (int) characters[i].position.Y + (int) (characters[i].sourceRect.Height * characters[i].scale.Y);
                    }
                }
            }
            // Any Align value other than Center or Right leaves the positions alone and offset at
            // 0.
            switch (align)
            {
                // Example: "AB" at X 100 with size 1 puts glyphs at 100 and 119, with maxX 138.
                // The offset is (138 - 100) / 2 = 19, so the glyphs move to 81 and 100, and the
                // 38-pixel span is centred on 100.
                case Align.Center:
                    offset = (maxX - minX) / 2;
                    for (int i = 0; i < characters.Length; i++)
                    {
                        if (i >= startIndex)
                        {
                            characters[i].position.X -= offset;
                        }
                    }
                    break;

                // For the same "AB", the offset is 100 - 138 = -38, which moves the glyphs to 62
                // and 81 so the text ends at X 100. Multi-line text moves as one block set by the
                // widest line, so shorter lines are not right-aligned on their own.
                case Align.Right:
                    offset = (int) position.X - maxX;
                    for (int i = 0; i < characters.Length; i++)
                    {
                        if (i >= startIndex)
                        {
                            characters[i].position.X += offset;
                        }
                    }
                    break;
            }
            // Drawing happens now, inside whatever Begin and End the caller has opened on the
            // SpriteBatch; this class never calls Begin or End.
            this.DrawTextToRender(ref characters);
            Vector2 measured = this.MeasureText(text, size, style, XOffsets);
            // X follows the alignment shift: centring moved the glyphs by -offset, right
            // alignment by +offset. Width and height come from MeasureText, not from the glyph
            // extents.
            return new Rectangle((align == Align.Right) ? (minX + offset) : (minX - offset), minY, (int) measured.X, (int) measured.Y);
        }

        /// <summary>
        /// Maps a character to its source rectangle in the font texture. Every visible glyph is 19
        /// by 27. The space is 9 by 27, so it advances less than a glyph. '\n' has width 0 and
        /// height 27, which gives the line height without moving the pen. Any other character, or
        /// any style other than Regular, gets an all-zero rectangle.
        /// </summary>
        private Rectangle GetRectangle(FontStyle style, char a)
        {
            if (style == FontStyle.Regular)
            {
                switch (a)
                {
                    case ' ':
                        return new Rectangle(0, 0, 9, 27);

                    case '+':
                        return new Rectangle(74, 217, 19, 27);

                    case ',':
                        return new Rectangle(338, 124, 19, 27);

                    case '-':
                        return new Rectangle(206, 155, 19, 27);

                    case '.':
                        return new Rectangle(371, 124, 19, 27);

                    case '/':
                        return new Rectangle(404, 124, 19, 27);

                    case '0':
                        return new Rectangle(8, 124, 19, 27);

                    case '1':
                        return new Rectangle(41, 124, 19, 27);

                    case '2':
                        return new Rectangle(74, 124, 19, 27);

                    case '3':
                        return new Rectangle(107, 124, 19, 27);

                    case '4':
                        return new Rectangle(140, 124, 19, 27);

                    case '5':
                        return new Rectangle(173, 124, 19, 27);

                    case '6':
                        return new Rectangle(206, 124, 19, 27);

                    case '7':
                        return new Rectangle(239, 124, 19, 27);

                    case '8':
                        return new Rectangle(272, 124, 19, 27);

                    case '9':
                        return new Rectangle(305, 124, 19, 27);

                    case ':':
                        return new Rectangle(371, 155, 19, 27);

                    case ';':
                        return new Rectangle(8, 155, 19, 27);

                    case '<':
                        return new Rectangle(272, 155, 19, 27);

                    case '=':
                        return new Rectangle(239, 155, 19, 27);

                    case '>':
                        return new Rectangle(305, 155, 19, 27);

                    case '?':
                        return new Rectangle(338, 155, 19, 27);

                    case '@':
                        return new Rectangle(173, 186, 19, 27);

                    case 'A':
                        return new Rectangle(8, 62, 19, 27);

                    case 'B':
                        return new Rectangle(41, 62, 19, 27);

                    case 'C':
                        return new Rectangle(74, 62, 19, 27);

                    case 'D':
                        return new Rectangle(107, 62, 19, 27);

                    case 'E':
                        return new Rectangle(140, 62, 19, 27);

                    case 'F':
                        return new Rectangle(173, 62, 19, 27);

                    case 'G':
                        return new Rectangle(206, 62, 19, 27);

                    case 'H':
                        return new Rectangle(239, 62, 19, 27);

                    case 'I':
                        return new Rectangle(272, 62, 19, 27);

                    case 'J':
                        return new Rectangle(305, 62, 19, 27);

                    case 'K':
                        return new Rectangle(338, 62, 19, 27);

                    case 'L':
                        return new Rectangle(371, 62, 19, 27);

                    case 'M':
                        return new Rectangle(404, 62, 19, 27);

                    case 'N':
                        return new Rectangle(8, 93, 19, 27);

                    case 'O':
                        return new Rectangle(41, 93, 19, 27);

                    case 'P':
                        return new Rectangle(74, 93, 19, 27);

                    case 'Q':
                        return new Rectangle(107, 93, 19, 27);

                    case 'R':
                        return new Rectangle(140, 93, 19, 27);

                    case 'S':
                        return new Rectangle(173, 93, 19, 27);

                    case 'T':
                        return new Rectangle(206, 93, 19, 27);

                    case 'U':
                        return new Rectangle(239, 93, 19, 27);

                    case 'V':
                        return new Rectangle(272, 93, 19, 27);

                    case 'W':
                        return new Rectangle(305, 93, 19, 27);

                    case 'X':
                        return new Rectangle(338, 93, 19, 27);

                    case 'Y':
                        return new Rectangle(371, 93, 19, 27);

                    case 'Z':
                        return new Rectangle(404, 93, 19, 27);

                    case '[':
                        return new Rectangle(74, 155, 19, 27);

                    case '\\':
                        return new Rectangle(140, 155, 19, 27);

                    case ']':
                        return new Rectangle(107, 155, 19, 27);

                    case '^':
                        return new Rectangle(305, 186, 19, 27);

                    case '_':
                        return new Rectangle(41, 217, 19, 27);

                    case '`':
                        return new Rectangle(173, 155, 19, 27);

                    case 'a':
                        return new Rectangle(8, 0, 19, 27);

                    case 'b':
                        return new Rectangle(41, 0, 19, 27);

                    case 'c':
                        return new Rectangle(74, 0, 19, 27);

                    case 'd':
                        return new Rectangle(107, 0, 19, 27);

                    case 'e':
                        return new Rectangle(140, 0, 19, 27);

                    case 'f':
                        return new Rectangle(173, 0, 19, 27);

                    case 'g':
                        return new Rectangle(206, 0, 19, 27);

                    case 'h':
                        return new Rectangle(239, 0, 19, 27);

                    case 'i':
                        return new Rectangle(272, 0, 19, 27);

                    case 'j':
                        return new Rectangle(305, 0, 19, 27);

                    case 'k':
                        return new Rectangle(338, 0, 19, 27);

                    case 'l':
                        return new Rectangle(371, 0, 19, 27);

                    case 'm':
                        return new Rectangle(404, 0, 19, 27);

                    case 'n':
                        return new Rectangle(8, 31, 19, 27);

                    case 'o':
                        return new Rectangle(41, 31, 19, 27);

                    case 'p':
                        return new Rectangle(74, 31, 19, 27);

                    case 'q':
                        return new Rectangle(107, 31, 19, 27);

                    case 'r':
                        return new Rectangle(140, 31, 19, 27);

                    case 's':
                        return new Rectangle(173, 31, 19, 27);

                    case 't':
                        return new Rectangle(206, 31, 19, 27);

                    case 'u':
                        return new Rectangle(239, 31, 19, 27);

                    case 'v':
                        return new Rectangle(272, 31, 19, 27);

                    case 'w':
                        return new Rectangle(305, 31, 19, 27);

                    case 'x':
                        return new Rectangle(338, 31, 19, 27);

                    case 'y':
                        return new Rectangle(371, 31, 19, 27);

                    case 'z':
                        return new Rectangle(404, 31, 19, 27);

                    case '{':
                        return new Rectangle(8, 186, 19, 27);

                    case '|':
                        return new Rectangle(74, 186, 19, 27);

                    case '}':
                        return new Rectangle(41, 186, 19, 27);

                    case '~':
                        return new Rectangle(107, 186, 19, 27);

                    case '!':
                        return new Rectangle(140, 186, 19, 27);

                    case '\'':
                        return new Rectangle(41, 155, 19, 27);

                    case '"':
                        return new Rectangle(404, 155, 19, 27);

                    case '#':
                        return new Rectangle(206, 186, 19, 27);

                    case '$':
                        return new Rectangle(239, 186, 19, 27);

                    case '%':
                        return new Rectangle(272, 186, 19, 27);

                    case '&':
                        return new Rectangle(338, 186, 19, 27);

                    case '(':
                        return new Rectangle(404, 186, 19, 27);

                    case ')':
                        return new Rectangle(8, 217, 19, 27);

                    case '*':
                        return new Rectangle(371, 186, 19, 27);

                    case '\n':
                        return new Rectangle(0, 0, 0, 27);
                }
            }
            return new Rectangle(0, 0, 0, 0);
        }

        /// <summary>
        /// Same as the full overload, with no extra advances.
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style)
        {
            return this.MeasureText(text, scale, style, new int[1]);
        }

        /// <summary>
        /// Measures with the same truncated advances and XOffsets as DrawText. Example "AB\nC" at
        /// scale 1: A and B bring width to 38, and the first character sets height 27. '\n' stores
        /// 38 as the widest line, adds 27 for a height of 54 and resets width. C gives 19, so the
        /// result is (38, 54).
        /// </summary>
        public Vector2 MeasureText(string text, Vector2 scale, FontStyle style, int[] XOffsets)
        {
            Vector2 size = new Vector2();
            // If anything in the loop throws, such as with null text, the exception is swallowed
            // and the size built so far is returned, which is (0, 0) for null text.
            try
            {
                bool newLine = false;
                float maxWidth = 0f;
                int index = 0;
                foreach (char ch in text.ToCharArray())
                {
                    Rectangle rectangle = this.GetRectangle(style, ch);
                    switch (ch)
                    {
                        case '\n':
                            newLine = true;
                            break;
                    }
                    size.X += (int) (rectangle.Width * scale.X);
                    if (XOffsets.Length > index)
                    {
                        size.X += XOffsets[index];
                    }
                    // Height starts from the first character whose rectangle has a height, so
                    // empty text or text of only unknown characters measures 0 high.
                    if (size.Y == 0f)
                    {
                        size.Y += (int) (rectangle.Height * scale.Y);
                    }
                    // A trailing newline still adds a line, so "A\n" is 54 high at scale 1.
                    if (newLine)
                    {
                        if (size.X > maxWidth)
                        {
                            maxWidth = size.X;
                        }
                        size.Y += (int) (rectangle.Height * scale.Y);
                        size.X = 0f;
                        newLine = false;
                    }
                    index++;
                }
                // The last line has no '\n' after it, so it is compared with the widest earlier
                // line here.
                if (maxWidth > size.X)
                {
                    size.X = maxWidth;
                }
            }
            catch
            {
            }
            return size;
        }

        /// <summary>
        /// These defaults are write-only; no getter returns them.
        /// </summary>
        public Color DefaultColor
        {
            set
            {
                this.m_defaultcolor = value;
            }
        }

        public Align DefaultAlignment
        {
            set
            {
                this.m_defaultalign = value;
            }
        }

        public Vector2 DefaultSize
        {
            set
            {
                this.m_defaultsize = value;
            }
        }

        public float DefaultRotation
        {
            set
            {
                this.m_defaultrotation = value;
            }
        }

        public float DefaultDepth
        {
            set
            {
                this.m_defaultdepth = value;
            }
        }

        public SpriteEffects DefaultSpriteEffects
        {
            set
            {
                this.m_defaulteffects = value;
            }
        }

        /// <summary>
        /// Sends each glyph to the batch with its own colour, rotation, origin, scale, effects and
        /// depth, then draws any queued backgrounds and empties the queue. It does nothing when the
        /// batch is null or there is nothing to draw. Any exception from Draw is swallowed, and the
        /// queue is then left as it was.
        /// </summary>
        private void DrawTextToRender(ref FontCharacter[] characters)
        {
            try
            {
                if ((characters.Length + this.m_backgroundImages.Count) <= 0)
                {
                    return;
                }
                if (this.m_spriteBatch == null)
                {
                    return;
                }
                for (int i = 0; i < characters.Length; i++)
                {
                    this.m_spriteBatch.Draw(this.Texture, characters[i].position, characters[i].sourceRect, characters[i].color, characters[i].rotation, characters[i].origin, characters[i].scale, characters[i].effects, characters[i].layerDepth);
                }
                foreach (BackgroundsToRender render in this.m_backgroundImages)
                {
                    // Each background is drawn whole, using the texture's own width and height as
                    // the source rectangle.
                    this.m_spriteBatch.Draw(render.texture, render.position, new Rectangle(0, 0, render.texture.Width, render.texture.Height), render.color, render.rotation, Vector2.One, SpriteEffects.None, render.layerDepth);
                }
                this.m_backgroundImages.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Read by DrawTextToRender as the source texture for every glyph.
        /// </summary>
        private Texture2D Texture
        {
            get
            {
                return this.m_texture;
            }
        }

        /// <summary>
        /// Only Regular exists, and GetRectangle has rectangles only for it.
        /// </summary>
        public enum FontStyle
        {
            Regular
        }
    }
}
