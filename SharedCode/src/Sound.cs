/*
 * Static wrapper over an XACT audio engine. Initialize loads the engine from the given settings
 * file and the sound and wave banks from fixed content paths. Play and GetCue do nothing or return
 * null while the sound bank is missing or disposed, and Update must run each frame to keep the
 * engine going.
 */
using System;
using Microsoft.Xna.Framework.Audio;

namespace SharedCode
{
	public class Sound
	{
		static AudioEngine engine;
		public static SoundBank soundBank;
		static WaveBank waveBank;

		public static Cue m_cueIntroMusic;

		public static void Initialize(string xapPath)
		{
            try
            {
                engine = new AudioEngine(xapPath);
                soundBank = new SoundBank(engine, @"Content/Audio/Sound Bank.xsb");
                waveBank = new WaveBank(engine, @"Content/Audio/Wave Bank.xwb");
            }
            catch (Exception e)
            {
                // If loading fails, soundBank stays null, so the guards in Play and GetCue keep
                // sound silent.
                Error.Write_Ex(e);
            }
        }
		public static void Play(string cueName)
		{
			try
			{
				if (soundBank != null && !soundBank.IsDisposed)
					soundBank.PlayCue(cueName);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
		}
		public static Cue GetCue(string cueName)
		{
			try
			{
				if (soundBank != null && !soundBank.IsDisposed)
					return soundBank.GetCue(cueName);
			}
			catch (Exception e)
			{
				Error.Write_Ex(e);
			}
			return null;
		}
		public static void Update()
		{
			if (engine != null)
				engine.Update();
		}
	}
}
