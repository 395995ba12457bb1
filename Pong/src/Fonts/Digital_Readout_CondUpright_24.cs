/*
 * Draws strings as sprites cut from one glyph-sheet texture. GetRectangle maps each character to a
 * source rectangle. The full DrawText overload lays the glyphs out left to right, wrapping at
 * '\n', then shifts them for alignment and passes them to DrawTextToRender, which issues one
 * SpriteBatch.Draw per glyph. The shorter DrawText overloads each fill in one stored default and
 * forward to the next, so the Default* setters change what those shorter calls use. MeasureText
 * repeats the same advance rules without drawing and supplies the size of the returned area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FontShared;
using Microsoft.Xna.Framework.Graphics;

namespace Fonts
{
public class Digital_Readout_CondUpright_24 
{ 
	private Texture2D Texture { get { return m_texture; } }
	
	Texture2D m_texture = null;
	Align m_defaultalign = Align.Left;
	
	/// <summary>
	/// Drawn after the glyphs on each DrawTextToRender call and then emptied, so each entry is
	/// drawn once.
	/// </summary>
	List<BackgroundsToRender> m_backgroundImages = new List<BackgroundsToRender>();
	
	Color m_defaultcolor = Color.White;
	
	/// <summary>
	/// Setter-only defaults: each is read only by the DrawText overload that leaves that argument
	/// out.
	/// </summary>
	public Color DefaultColor {
		set { m_defaultcolor = value; }
	}
	public Align DefaultAlignment
	{
		set { m_defaultalign = value; }
	}
	
	/// <summary>
	/// Multiplies glyph width, height and advance; (1, 1) draws the sheet's pixels unscaled.
	/// </summary>
	Vector2 m_defaultsize = new Vector2(1, 1);
	public Vector2 DefaultSize {
		set { m_defaultsize = value; }
	}
	
	float m_defaultrotation = 0.0f;
	public float DefaultRotation {
		set { m_defaultrotation = value; }
	}
	
	float m_defaultdepth = 0.0f;
	public float DefaultDepth {
		set { m_defaultdepth = value; }
	}
	
	SpriteEffects m_defaulteffects = SpriteEffects.None;
	public SpriteEffects DefaultSpriteEffects {
		set { m_defaulteffects = value; }
	}
	
	Texture2D m_defaultbackground = null;
	
	SpriteBatch m_spriteBatch;
	
	/// <summary>
	/// The sprite batch is stored as given and used for every later draw; if it is null,
	/// DrawTextToRender returns without drawing.
	/// </summary>
	public Digital_Readout_CondUpright_24(Texture2D texture, ref SpriteBatch spriteBatch, Texture2D backgroundImage)
	{ 
		 m_texture = texture;
		 m_spriteBatch = spriteBatch;
		 if (backgroundImage != null) { m_defaultbackground = backgroundImage; }
	}
	
	public enum FontStyle 
	{ 
		Bold, 
	};
	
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
	
	public void DrawText(string text, Vector2 position, FontStyle style,
		Color color, Align align, Vector2 size, float rotation)
	{
		DrawText(text, position, style, color, align, size, rotation, m_defaultdepth);
	}
	
	public void DrawText(string text, Vector2 position, FontStyle style,
		Color color, Align align, Vector2 size, float rotation, float depth)
	{
		DrawText(text, position, style, color, align, size, rotation, depth, m_defaulteffects);
	}
	
	public void DrawText(string text, Vector2 position, FontStyle style, 
		Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects)
	{
		// The one-element XOffsets array adds 0 after the first character only, so no character
		// gets an extra offset.
		DrawText(text, position, style, color, align, size, rotation, depth, effects, new int[]{ 0 });
	}
	
	/// <summary>
	/// XOffsets[i] is added, in pixels, after the advance of the i-th character of text, counting
	/// spaces and newlines; characters past the array's end get no offset.
	/// </summary>
	public Rectangle DrawText(string text, Vector2 position, FontStyle style, 
		Color color, Align align, Vector2 size, float rotation, float depth, SpriteEffects effects, 
		int[] XOffsets)
	{ 
	char[] text2 = text.ToCharArray(); 
	
	Vector2 pos = position;
	bool newline = false; 
	
	Vector2 scale = size;
	
	// Stays 0, so the q >= firstNewCharacter tests below include every glyph.
	int firstNewCharacter = 0;
	int maxX = 0, minX = 0, minY = 0, maxY = 0;
	
	   //array for characters used to draw
	   FontCharacter[] characters = new FontCharacter[text.Replace("\n", "").Replace(" ", "").ToCharArray().Length];
	   
		
	int counter = 0, realcounter = 0;//keeps track of the index where characters are used to draw
	
	foreach (char a in text2)  
	{ 
	Rectangle rect = GetRectangle(style, a);
			
    if (a == '\n') 
	{ 
	newline = true; 
	}
    else if(a == ' ')
	{
	}
	else
	{
	// Only characters other than spaces and newlines take a slot, which matches the array size
	// computed above. A character missing from the glyph table still gets a slot with an empty
	// source rectangle.
	characters[realcounter] = new FontCharacter(rect, pos, color, Vector2.One, scale, depth, rotation, effects); 
	realcounter++; 
	}

	// Spaces, newlines and unknown characters also advance here. Newlines and unknown characters
	// have zero width, so only spaces and listed glyphs move pos.X. Example: "ab" at X 100, scale
	// 1, places a at 100 and b at 112, leaving pos.X at 124.
	pos.X += (int)( rect.Width * size.X );
	
	if(XOffsets.Length > counter)
	{ pos.X += XOffsets[counter]; }
	
	// Taken after the advance, so maxX is the right edge of the widest line so far, in absolute
	// screen X.
	if (pos.X > maxX) { maxX = (int)pos.X; }//record the max x location
	
	// The newline's rectangle has zero width, so X did not move. The next line starts back at
	// position.X, one line height (31 times scale.Y) lower.
	if(newline == true) 
	{ 
		pos.Y += (int)(rect.Height * scale.Y); 
		pos.X = position.X; 
		newline = false; 
	}  	

	counter++;
	} 
	
	//alignment
	for(int q = 0; q < characters.Length; q++)
		{
		if(q >= firstNewCharacter)
			{
		if(q == firstNewCharacter)
			{ minX = (int)characters[q].position.X; }
			
			if(characters[q].position.X < minX)
			{ minX = (int)characters[q].position.X; }
			}
		}
	
	// minY becomes the top of the highest glyph and is used as the top of the returned area.
	for(int q = 0; q < characters.Length; q++)
		{
		if(q >= firstNewCharacter)
			{
		if(q == firstNewCharacter)
			{ minY = (int)characters[q].position.Y; }
			
			if(characters[q].position.Y < minY)
			{ minY = (int)characters[q].position.Y; }
			
			if(characters[q].position.Y > maxY)
			{ maxY = (int)characters[q].position.Y + (int)( characters[q].sourceRect.Height * characters[q].scale.Y );  }
			}
		}
	
	
	// Every glyph moves by the same amount, based on the widest line, so lines of a multi-line
	// string are not aligned one by one.
	int difference = 0;
	switch(align)
	{ 
	case Align.Left:
	{ //no need to align, we're doing this aligned to the left by default. 
	
	break;
	}
	case Align.Center:
	{
	// Shifts left by half the laid-out width so that position.X ends up at the centre. With the
	// "ab" example, maxX 124 and minX 100 give difference 12, which moves the glyphs to 88 and
	// 100, spanning 88 to 112.
	difference = (maxX - minX) / 2;
	
	for(int q = 0; q < characters.Length; q++)
		{
		if(q >= firstNewCharacter)
			{
		characters[q].position.X -= difference;
		}
		}
		break;
	}
	case Align.Right: 
	{ 
	// difference is zero or negative. With position.X 100 and maxX 124 it is -24, which moves a
	// and b to 76 and 88 so that the widest line ends at 100.
	difference = (int)position.X - maxX; 
	for(int q = 0; q < characters.Length; q++) 
		{ 
		if(q >= firstNewCharacter)
			{
		characters[q].position.X += difference;
		}
		} 
	
	break; 
	}
	}
	// Glyph positions are final here; everything after this only builds the return value.
	DrawTextToRender(ref characters); 
	
	// Width and height come from MeasureText with the same scale and offsets, not from the glyph
	// positions. For empty or all-whitespace text, no glyph sets minX or minY, so the left and top
	// start from 0 rather than from position.
	Vector2 offset = MeasureText(text, size, style, XOffsets);
	// The returned area's left edge follows the alignment move: centring moved the glyphs by
	// -difference, right alignment by +difference.
	return new Rectangle((align == Align.Right ? minX + difference : minX - difference), minY, (int)offset.X, (int)offset.Y);
	}
	/// <summary>
	/// Returns a character's source rectangle on the sheet. Each listed glyph cell is 12 by 31
	/// pixels, 13 to a row, with columns 25 pixels apart and rows 36 apart. Space is 6 wide and
	/// newline 0 wide, so both affect only spacing. Any character not listed gives an empty
	/// rectangle, which draws nothing and advances nothing.
	/// </summary>
	private Rectangle GetRectangle(FontStyle style, char a)
	{
	if(style == FontStyle.Bold){
	switch(a)
		{
		case ' ': return new Rectangle(0, 0, 6, 31);
		case '\n': return new Rectangle(0, 0, 0, 31);
		case 'a': return new Rectangle(8, 0, 12, 31);
		case 'b': return new Rectangle(33, 0, 12, 31);
		case 'c': return new Rectangle(58, 0, 12, 31);
		case 'd': return new Rectangle(83, 0, 12, 31);
		case 'e': return new Rectangle(108, 0, 12, 31);
		case 'f': return new Rectangle(133, 0, 12, 31);
		case 'g': return new Rectangle(158, 0, 12, 31);
		case 'h': return new Rectangle(183, 0, 12, 31);
		case 'i': return new Rectangle(208, 0, 12, 31);
		case 'j': return new Rectangle(233, 0, 12, 31);
		case 'k': return new Rectangle(258, 0, 12, 31);
		case 'l': return new Rectangle(283, 0, 12, 31);
		case 'm': return new Rectangle(308, 0, 12, 31);
		case 'n': return new Rectangle(8, 36, 12, 31);
		case 'o': return new Rectangle(33, 36, 12, 31);
		case 'p': return new Rectangle(58, 36, 12, 31);
		case 'q': return new Rectangle(83, 36, 12, 31);
		case 'r': return new Rectangle(108, 36, 12, 31);
		case 's': return new Rectangle(133, 36, 12, 31);
		case 't': return new Rectangle(158, 36, 12, 31);
		case 'u': return new Rectangle(183, 36, 12, 31);
		case 'v': return new Rectangle(208, 36, 12, 31);
		case 'w': return new Rectangle(233, 36, 12, 31);
		case 'x': return new Rectangle(258, 36, 12, 31);
		case 'y': return new Rectangle(283, 36, 12, 31);
		case 'z': return new Rectangle(308, 36, 12, 31);
		case 'A': return new Rectangle(8, 72, 12, 31);
		case 'B': return new Rectangle(33, 72, 12, 31);
		case 'C': return new Rectangle(58, 72, 12, 31);
		case 'D': return new Rectangle(83, 72, 12, 31);
		case 'E': return new Rectangle(108, 72, 12, 31);
		case 'F': return new Rectangle(133, 72, 12, 31);
		case 'G': return new Rectangle(158, 72, 12, 31);
		case 'H': return new Rectangle(183, 72, 12, 31);
		case 'I': return new Rectangle(208, 72, 12, 31);
		case 'J': return new Rectangle(233, 72, 12, 31);
		case 'K': return new Rectangle(258, 72, 12, 31);
		case 'L': return new Rectangle(283, 72, 12, 31);
		case 'M': return new Rectangle(308, 72, 12, 31);
		case 'N': return new Rectangle(8, 108, 12, 31);
		case 'O': return new Rectangle(33, 108, 12, 31);
		case 'P': return new Rectangle(58, 108, 12, 31);
		case 'Q': return new Rectangle(83, 108, 12, 31);
		case 'R': return new Rectangle(108, 108, 12, 31);
		case 'S': return new Rectangle(133, 108, 12, 31);
		case 'T': return new Rectangle(158, 108, 12, 31);
		case 'U': return new Rectangle(183, 108, 12, 31);
		case 'V': return new Rectangle(208, 108, 12, 31);
		case 'W': return new Rectangle(233, 108, 12, 31);
		case 'X': return new Rectangle(258, 108, 12, 31);
		case 'Y': return new Rectangle(283, 108, 12, 31);
		case 'Z': return new Rectangle(308, 108, 12, 31);
		case '0': return new Rectangle(8, 144, 12, 31);
		case '1': return new Rectangle(33, 144, 12, 31);
		case '2': return new Rectangle(58, 144, 12, 31);
		case '3': return new Rectangle(83, 144, 12, 31);
		case '4': return new Rectangle(108, 144, 12, 31);
		case '5': return new Rectangle(133, 144, 12, 31);
		case '6': return new Rectangle(158, 144, 12, 31);
		case '7': return new Rectangle(183, 144, 12, 31);
		case '8': return new Rectangle(208, 144, 12, 31);
		case '9': return new Rectangle(233, 144, 12, 31);
		case ',': return new Rectangle(258, 144, 12, 31);
		case '.': return new Rectangle(283, 144, 12, 31);
		case '/': return new Rectangle(308, 144, 12, 31);
		case ';': return new Rectangle(8, 180, 12, 31);
		case '\'': return new Rectangle(33, 180, 12, 31);
		case '[': return new Rectangle(58, 180, 12, 31);
		case ']': return new Rectangle(83, 180, 12, 31);
		case '\\': return new Rectangle(108, 180, 12, 31);
		case '`': return new Rectangle(133, 180, 12, 31);
		case '-': return new Rectangle(158, 180, 12, 31);
		case '=': return new Rectangle(183, 180, 12, 31);
		case '<': return new Rectangle(208, 180, 12, 31);
		case '>': return new Rectangle(233, 180, 12, 31);
		case '?': return new Rectangle(258, 180, 12, 31);
		case ':': return new Rectangle(283, 180, 12, 31);
		case '"': return new Rectangle(308, 180, 12, 31);
		case '{': return new Rectangle(8, 216, 12, 31);
		case '}': return new Rectangle(33, 216, 12, 31);
		case '|': return new Rectangle(58, 216, 12, 31);
		case '~': return new Rectangle(83, 216, 12, 31);
		case '!': return new Rectangle(108, 216, 12, 31);
		case '@': return new Rectangle(133, 216, 12, 31);
		case '#': return new Rectangle(158, 216, 12, 31);
		case '$': return new Rectangle(183, 216, 12, 31);
		case '%': return new Rectangle(208, 216, 12, 31);
		case '^': return new Rectangle(233, 216, 12, 31);
		case '&': return new Rectangle(258, 216, 12, 31);
		case '*': return new Rectangle(283, 216, 12, 31);
		case '(': return new Rectangle(308, 216, 12, 31);
		case ')': return new Rectangle(8, 252, 12, 31);
		case '_': return new Rectangle(33, 252, 12, 31);
		case '+': return new Rectangle(58, 252, 12, 31);
		}}
    return new Rectangle(0, 0, 0, 0);
	}
	
	
	/// <summary>
	/// Uses the same one-element offset array as the DrawText default, so its measurements match
	/// text drawn without explicit offsets.
	/// </summary>
	public Vector2 MeasureText(string text, Vector2 scale, FontStyle style)
	{ return MeasureText(text, scale, style, new int[]{ 0 }); }
	/// <summary>
	/// Returns the width of the widest line and the total height, relative to the text's own
	/// origin. A trailing '\n' adds one more line height. Example at scale 1: "ab\ncd" gives 24 by
	/// 62.
	/// </summary>
	public Vector2 MeasureText(string text, Vector2 scale, FontStyle style, int[] XOffsets)
	{
	  Vector2 size;
	  size = new Vector2();
	  
	  // Any exception, such as from a null text or null XOffsets, is caught and discarded, and the
	  // size built so far is returned; for null text that size is (0, 0).
	  try
	  { 
	  char[] text2 = text.ToCharArray();
	  
	  bool newline = false;
	  
	  float maxWidth = 0;
	  int counter = 0;
	  
	  foreach (char a in text2)  
	    { 
	    Rectangle rect = GetRectangle(style, a);
		
        if (a == '\n') 
		{ 
		newline = true; 
		}
	
		size.X += (int)(rect.Width * scale.X);
	 
		if(XOffsets.Length > counter)
		{ size.X += XOffsets[counter]; }
		  
		// Sets the first line's height once, at the first character with nonzero height; a leading
		// unknown character has zero height and leaves this to the next character.
		if (size.Y == 0)
		{ size.Y += (int)(rect.Height * scale.Y); }
	
		if(newline == true) // check for new line here
		{ 
			// Saves the finished line's width before X is reset, because after the loop size.X
			// holds only the last line.
			if (size.X > maxWidth)
			{
				maxWidth = size.X;
			}

			  size.Y += (int)(rect.Height * scale.Y); 
			  size.X = 0; 
			  newline = false; 
		}  
	    	counter++;
	    } 
		if (maxWidth > size.X)
		{ 
			size.X = maxWidth;
		} 
		}
		catch(Exception e)
		{
		 
		}
  return size;
	}
	
	  /// <summary>
	  /// Draws each glyph, then each queued background at its full texture size, then empties the
	  /// queue. It returns at once when there is nothing to draw or no sprite batch. Any exception
	  /// from Draw, such as a batch used outside Begin and End, is caught and dropped; in that case
	  /// glyphs already drawn remain and the queue is not cleared.
	  /// </summary>
	  private void DrawTextToRender(ref FontCharacter[] characters)
	  {
	      try 
		  { 
		  if ((characters.Length + m_backgroundImages.Count) <= 0) return; 
		 
		  if (m_spriteBatch == null) return; 
	      
		  for (int i = 0; i < characters.Length; i++)
	      { 
		  m_spriteBatch.Draw(this.Texture, //texture
		  characters[i].position, //position
		  characters[i].sourceRect, //source
		  characters[i].color, //color
	      characters[i].rotation, //rotation
		  characters[i].origin, //origin 
		  characters[i].scale,//scale
	      characters[i].effects,//effects
		  characters[i].layerDepth);//depth
		  } 
	      
		  foreach(BackgroundsToRender bg in m_backgroundImages)
		  { 
		  m_spriteBatch.Draw(bg.texture, //texture
		  bg.position, //position
		  new Rectangle(0, 0, bg.texture.Width, bg.texture.Height), //source
		  bg.color, //color
	      bg.rotation, //rotation
		  Vector2.One, //origin
		  SpriteEffects.None,//effects
		  bg.layerDepth//depth
		  );
		  } 
		  m_backgroundImages.Clear(); 
		  }
		  catch(Exception e)
		  { 
		  
		  }
		  }  
}
}
