// Stand-in for Android.Media's ToneGenerator, Stream and Tone of Mono.Android, which no registry
// serves. There is no speaker here: StartTone writes to the console what it would play, and Dispose,
// which on a device stops the tone, when it comes.
using System;
using System.Diagnostics;

namespace Android.Media
{
	public enum Stream { Notification }

	public enum Tone { Dtmf9 }

	public class ToneGenerator : IDisposable
	{
		private readonly Stream	m_eStream;
		private readonly int	m_iVolume;
		private readonly Stopwatch	m_oSinceStart	= new Stopwatch ();

		public ToneGenerator(Stream eStream, int iVolume) {
			m_eStream	= eStream;
			m_iVolume	= iVolume;
		}

		public void StartTone(Tone eTone, int iDurationMs) {
			Console.WriteLine ("[ToneGenerator] Tone=" + eTone + " Stream=" + m_eStream + " Volume=" + m_iVolume + " DurationMs=" + iDurationMs);
			m_oSinceStart.Start ();
		}

		public void Dispose() {
			Console.WriteLine ("[ToneGenerator] Released after " + m_oSinceStart.ElapsedMilliseconds + " ms");
		}
	}
}
