/*
 * Steps an alpha byte toward a target value at fixed time intervals and exposes it as a color for
 * a fade over the screen; a separate timed wait state is also supported. A Start method sets the
 * direction and target, then Update, called once per frame with the game time, advances the alpha.
 * Update switches to Ended once the target is reached or the wait runs out. Any state change,
 * including one Update makes itself, is reported through FadeStateChanged at the start of the next
 * Update. BeginDraw and EndDraw send drawing into the owned render target and back.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace SharedCode
{
	public class ScreenFade
	{
		#region Events

		public delegate void FadeStateChanged_EventHandler(
			ScreenFade sender,
			FadeState NewState,
			FadeState LastState,
			GameTime gameTime);
		public event FadeStateChanged_EventHandler FadeStateChanged;

		#endregion

		#region Properties

		public RenderTarget2D m_renderTarget;

		/// <summary>
		/// Game time of the last alpha step or the last Start call; both the step interval and the
		/// wait are measured from it.
		/// </summary>
		TimeSpan	m_lastIncrement;

		byte	m_endingAlpha;
		byte	m_currentAlpha;
		/// <summary>
		/// Only one of increment and decrement is non-zero at a time, and Update picks the fade
		/// direction from whichever one is set.
		/// </summary>
		byte	m_fadeIncrement;
		byte	m_fadeDecrement;

		int		m_millisecondsPerIncrement;
		int		m_millisecondsToWait;

		Color	m_baseColor = Color.White;

		public byte CurrentAlpha
		{
			get { return m_currentAlpha; }
			set { m_currentAlpha = value; }
		}
		public float CurrentAlphaFloat
		{
			// Maps 0-255 onto 0-1; for example, 128 gives about 0.502.
			get
			{
				if (m_currentAlpha > 0)
					return m_currentAlpha / 255f;
				else
					return 0f;
			}
		}
		public Color CurrentColor
		{
			get { return new Color(m_baseColor, m_currentAlpha); }
		}
		public FadeState CurrentState
		{
			get { return m_currentFadeState; }
		}

		FadeState m_currentFadeState;
		/// <summary>
		/// The state last reported through the event; a difference from the current state is what
		/// fires FadeStateChanged.
		/// </summary>
		FadeState m_lastFadeState;
		#endregion

		#region FadingState enumeration

		public enum FadeState
		{
			None,
			FadingIn,
			FadingOut,
			Waiting,
			Ended
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The render target carries its own depth buffer, so it should be created with one (for
		/// example DepthFormat.Depth24Stencil8). Any exception here is only logged, leaving a
		/// half-built instance.
		/// </summary>
		public ScreenFade(
			RenderTarget2D renderTarget,
			byte currentAlpha)
		{
			try
			{
				m_renderTarget = renderTarget;
				m_currentAlpha = currentAlpha;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public ScreenFade(
			RenderTarget2D renderTarget,
			byte currentAlpha,
			Color color)
		{
			try
			{
				m_renderTarget = renderTarget;
				m_currentAlpha = currentAlpha;
				m_baseColor = color;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		#endregion

		#region Fading methods

		public void StartFadeIn(
			GameTime gameTime,
			int millisecondsPerIncrement,
			byte startAlpha,
			byte endAlpha,
			byte increment)
		{
			try
			{
				m_lastIncrement = gameTime.TotalGameTime;

				m_currentAlpha = startAlpha;
				m_endingAlpha = endAlpha;
				m_millisecondsPerIncrement = millisecondsPerIncrement;
				m_fadeIncrement = increment;
				// Zeroing the decrement sends Update down the increment branch. If startAlpha is
				// not below endAlpha, or the increment is 0, the first Update goes straight to
				// Ended.
				m_fadeDecrement = 0;
				m_currentFadeState = FadeState.FadingIn;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public void StartFadeOut(
			GameTime gameTime,
			int millisecondsPerIncrement,
			byte startAlpha,
			byte endAlpha,
			byte decrement)
		{
			try
			{
				m_lastIncrement = gameTime.TotalGameTime;

				m_currentAlpha = startAlpha;
				m_endingAlpha = endAlpha;
				m_millisecondsPerIncrement = millisecondsPerIncrement;
				m_fadeDecrement = decrement;
				m_fadeIncrement = 0;
				m_currentFadeState = FadeState.FadingOut;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		/// <summary>
		/// Alpha is left unchanged; the state becomes Ended on the first Update at least
		/// millisecondsToWait after this call.
		/// </summary>
		public void StartWait(
			GameTime gameTime,
			int millisecondsToWait)
		{
			try
			{
				m_millisecondsToWait = millisecondsToWait;
				m_lastIncrement = gameTime.TotalGameTime;

				m_fadeDecrement = 0;
				m_fadeIncrement = 0;
				m_currentFadeState = FadeState.Waiting;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		public void ForceState(
			FadeState state,
			bool bypassEvents)
		{
			try
			{
				m_currentFadeState = state;
				// Copying the state into the last state hides the change from Update, so no event
				// fires.
				if (bypassEvents)
					m_lastFadeState = state;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public void ForceState(
			FadeState state,
			bool bypassEvents,
			byte currentAlpha)
		{
			try
			{
				m_currentAlpha = currentAlpha;
				ForceState(state, bypassEvents);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}

		#endregion
		
		#region Update method

		public void Update(GameTime gameTime)
		{
			try
			{
				// This runs before the timing checks, so a change to Ended made further down is
				// reported one Update later.
				if (m_currentFadeState != m_lastFadeState)
				{
					if (this.FadeStateChanged != null)
						FadeStateChanged(this, m_currentFadeState, m_lastFadeState, gameTime);
					m_lastFadeState = m_currentFadeState;
				}

				if (m_currentFadeState == FadeState.Waiting)
				{
					if (gameTime.TotalGameTime.Subtract(m_lastIncrement).TotalMilliseconds >= m_millisecondsToWait)
					{
						m_currentFadeState = FadeState.Ended;
					}
				}

				// Waiting, Ended and None stop here, so once Ended is set above, the call returns
				// without touching alpha.
				if (m_currentFadeState != FadeState.FadingIn &&
					m_currentFadeState != FadeState.FadingOut)
					return;

				if ((m_fadeIncrement > 0 && m_currentAlpha < m_endingAlpha) ||
					(m_fadeDecrement > 0 && m_currentAlpha > m_endingAlpha))
				{
					// Elapsed time is the span's Seconds part times 1000 plus its Milliseconds
					// part, so 1.25 s gives 1000 + 250 = 1250, which is compared with the step
					// interval.
					if (gameTime.TotalGameTime.Subtract(m_lastIncrement).Seconds * 1000 +
						gameTime.TotalGameTime.Subtract(m_lastIncrement).Milliseconds >= m_millisecondsPerIncrement)
					{
						if (m_fadeIncrement > 0)
						{
							// The sum is computed as int, so the 255 check catches byte overflow,
							// e.g. 250 + 10 = 260 stops at the end alpha instead of wrapping to 4.
							if (m_currentAlpha + m_fadeIncrement > 255)
								m_currentAlpha = m_endingAlpha;
							else
								if (m_currentAlpha + m_fadeIncrement > m_endingAlpha)
									m_currentAlpha = m_endingAlpha;
								else
									m_currentAlpha += m_fadeIncrement;
						}
						else
							if (m_fadeDecrement > 0)
							{
								// Also computed as int, so 5 - 10 = -5 stops at the end alpha
								// instead of wrapping.
								if (m_currentAlpha - m_fadeDecrement < 0)
									m_currentAlpha = m_endingAlpha;
								else
									if (m_currentAlpha - m_fadeDecrement < m_endingAlpha)
										m_currentAlpha = m_endingAlpha;
									else
										m_currentAlpha -= m_fadeDecrement;
							}

						// Timing restarts from this frame, so at most one step happens per Update,
						// however long the frame was.
						m_lastIncrement = gameTime.TotalGameTime;
					}
				}
				else
				{
					// Reached when the alpha already equals the target, or when neither step size
					// is set.
					m_currentFadeState = FadeState.Ended;
				}
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		#endregion

		#region Drawing methods

		/// <summary>
		/// Must be paired with EndDraw, which draws to the back buffer again.
		/// </summary>
		public void BeginDraw(GraphicsDevice graphicsDevice)
		{
			try
			{
				graphicsDevice.SetRenderTarget(m_renderTarget);

				// Clearing to black means anything not drawn this frame shows as black in the
				// target.
				graphicsDevice.Clear(Color.Black);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public void EndDraw(GraphicsDevice graphicsDevice)
		{
			try
			{
				graphicsDevice.SetRenderTarget(null);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		#endregion

		#region Unload
		/// <summary>
		/// Disposes the render target (and with it its depth buffer). A second call throws on null
		/// and is only logged.
		/// </summary>
		public void UnloadContent()
		{
			try
			{
				m_renderTarget.Dispose();
				m_renderTarget = null;
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		#endregion
	}
}
