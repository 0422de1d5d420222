/*
 * Checks GeolocationManager against the stub Context and Geolocator. Each test gets a fresh
 * Context and ProbeManager, because xUnit builds a new class instance per test. Most tests call
 * AndroidSetup with that Context, then push fixes and errors through ReportPosition and
 * ReportError. These reach the manager only while the stub Geolocator listens. m_iChanges counts
 * PositionChanged raises, and ReadConsole captures the console trace so that assertions can search
 * it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content;
using BririDex.Shared.Core.Geolocation;
using BririDex.Shared.Core.Geolocation.XamarinMobile;
using Xamarin.Geolocation;
using Xunit;

namespace Tests
{
	/// <summary>
	/// One class, so that the tests that read the console never run at once.
	/// </summary>
	public class GeolocationManagerTests
	{
		/// <summary>
		/// Reaches the Geolocator that AndroidSetup creates.
		/// </summary>
		private class ProbeManager : GeolocationManager
		{
			/// <summary>
			/// Read-only view of the manager's m_oGeoLocator, so tests can check IsListening,
			/// DesiredAccuracy and identity; the first test expects it to stay null after
			/// AndroidSetup(null).
			/// </summary>
			public Geolocator Locator { get { return m_oGeoLocator; } }
		}

		/// <summary>
		/// Stub Geolocator subscribes to this Context's reports only between its StartListening and
		/// StopListening, so a report counts only while the manager listens.
		/// </summary>
		private readonly Context		m_oContext	= new Context ();
		private readonly ProbeManager	m_oManager	= new ProbeManager ();
		/// <summary>
		/// Starts at 0 in every test, since each test has its own instance; the constructor's
		/// handler adds one per raise.
		/// </summary>
		private int						m_iChanges;

		public GeolocationManagerTests() {
			m_oManager.PositionChanged	+= (sender, e) => m_iChanges++;
		}

		/// <summary>
		/// Fix(48.85837, 6) is dated six minutes before now, which is older than the 5-minute limit
		/// used in the StatusMessage test.
		/// </summary>
		private static Position Fix(double dLatitude, double dMinutesOld = 0) {
			return new Position { Latitude = dLatitude, Longitude = 2.29448, Timestamp = DateTimeOffset.UtcNow.AddMinutes (-dMinutesOld) };
		}

		/// <summary>
		/// Console.Out is process-wide, so it is put back in finally even when an assertion inside
		/// the action throws; the return value is everything written meanwhile.
		/// </summary>
		private static string ReadConsole(Action oAction) {
			TextWriter oOut		= System.Console.Out;
			StringWriter oWriter	= new StringWriter ();
			System.Console.SetOut (oWriter);
			try { oAction (); } finally { System.Console.SetOut (oOut); }
			return oWriter.ToString ();
		}

		[Fact]
		public void AndroidSetupCreatesTheGeolocatorOnceAndNullDoesNothing() {
			m_oManager.AndroidSetup (null);
			Assert.Null (m_oManager.Locator);
			Assert.False (m_oManager.StartListening ());

			m_oManager.AndroidSetup (m_oContext);
			Geolocator oLocator	= m_oManager.Locator;
			// A second setup, even with another Context, must keep the first Geolocator, so the
			// fix reported on m_oContext still counts as one change.
			m_oManager.AndroidSetup (new Context ());
			Assert.Same (oLocator, m_oManager.Locator);
			Assert.Equal (10, oLocator.DesiredAccuracy);

			m_oManager.StartListening ();
			m_oContext.ReportPosition (Fix (1));
			Assert.Equal (1, m_iChanges);
		}

		[Fact]
		public void StartListeningStartsAtTheMinimumsWhileTheProviderIsOn() {
			m_oManager.AndroidSetup (m_oContext);
			// Expected to reach the Geolocator as MinTime=2500, that is 2.5 s in milliseconds, and
			// MinDistance=7, which the stub prints when it starts.
			m_oManager.MinimumTimeForPositionChanged		= TimeSpan.FromSeconds (2.5);
			m_oManager.MinimumDistanceForPositionChanged	= 7;
			// With the provider off, StartListening must fail and leave the Geolocator idle.
			m_oContext.IsProviderEnabled					= false;
			Assert.False (m_oManager.StartListening ());
			Assert.False (m_oManager.Locator.IsListening);

			m_oContext.IsProviderEnabled					= true;
			Assert.Contains ("MinTime=2500 MinDistance=7", ReadConsole (() => Assert.True (m_oManager.StartListening ())));
			Assert.True (m_oManager.StartListening ());
			Assert.True (m_oManager.Locator.IsListening);
		}

		[Fact]
		public void PositionsAreKeptAsOwnCopiesAndTheFirstThreeAfterAStartTraced() {
			m_oManager.AndroidSetup (m_oContext);
			IGeolocationPosition oRaised	= null;
			m_oManager.PositionChanged		+= (sender, e) => oRaised = e.Position;
			m_oManager.StartListening ();
			Position oFix					= Fix (48.85837);
			string sTrace					= ReadConsole (() => {
				m_oContext.ReportPosition (oFix);
				// A null fix must raise nothing: six reports are expected to give five raises.
				m_oContext.ReportPosition (null);
				m_oContext.ReportPosition (Fix (2));
				m_oContext.ReportPosition (Fix (3));
				m_oContext.ReportPosition (Fix (4));
				// Restarting is expected to restart the count of traced fixes, so oFix is traced
				// again while Fix(4) before it is not, making four traced handlings.
				m_oManager.StartListening ();
				m_oContext.ReportPosition (oFix);
			});
			// Changed only after the reports, so LastPosition keeps 48.85837 only if the manager
			// stored its own copy, the same object it raised.
			oFix.Latitude					= 0;

			Assert.Equal (5, m_iChanges);
			Assert.Same (oRaised, m_oManager.LastPosition);
			Assert.Equal (48.85837, m_oManager.LastPosition.Latitude);
			Assert.Equal (4, Regex.Matches (sTrace, "HandleXMPositionChanged").Count);
			Assert.DoesNotContain ("e.Position=4,", sTrace);
		}

		[Fact]
		public void ATimeoutStopsListeningAndARepeatCallReplacesOrCancelsIt() {
			m_oManager.AndroidSetup (m_oContext);
			m_oManager.StartListening (60);
			// This 1 s call is expected to replace the 60 s timeout; SpinUntil waits up to 5 s for
			// listening to stop.
			m_oManager.StartListening (1);
			Assert.True (SpinWait.SpinUntil (() => !m_oManager.Locator.IsListening, 5000));
			m_oContext.ReportPosition (Fix (1));
			Assert.Equal (0, m_iChanges);

			m_oManager.StartListening (1);
			// A 0 timeout is expected to cancel the pending 1 s one, so the Geolocator still
			// listens after 1.5 s.
			m_oManager.StartListening (0);
			Thread.Sleep (1500);
			Assert.True (m_oManager.Locator.IsListening);
		}

		[Fact]
		public void StopListeningAndANegativeTimeoutStop() {
			m_oManager.AndroidSetup (m_oContext);
			m_oManager.StartListening ();
			m_oManager.StopListening ();
			m_oContext.ReportPosition (Fix (1));
			Assert.Equal (0, m_iChanges);

			m_oManager.StartListening ();
			// A negative timeout is expected to stop listening and return false.
			Assert.False (m_oManager.StartListening (-1));
			Assert.False (m_oManager.Locator.IsListening);
		}

		[Fact]
		public void APositionErrorIsTraced() {
			m_oManager.AndroidSetup (m_oContext);
			m_oManager.StartListening ();
			Assert.Contains ("ERROR=Unauthorized", ReadConsole (() => m_oContext.ReportError (GeolocationError.Unauthorized)));
		}

		[Fact]
		public void TheLastPositionsTraceListsItsValues() {
			m_oManager.AndroidSetup (m_oContext);
			m_oManager.StartListening ();
			m_oContext.ReportPosition (Fix (48.85837));
			// Reading LastPosition is expected to trace its values as Name=Value pairs in the
			// order Position declares them.
			string sTrace	= ReadConsole (() => Assert.Equal (2.29448, m_oManager.LastPosition.Longitude));
			Assert.Contains ("Latitude=48.85837, Longitude=2.29448, Altitude=0", sTrace);
		}

		[Fact]
		public void StatusMessageTellsNoYesOrExpired() {
			Assert.Equal ("Location: NO", GeolocationManager.StatusMessage (null, 5));
			// A 4-minute-old fix under a 5-minute limit is YES, and a 6-minute-old fix is EXPIRED.
			// With a limit of 0, even a 600-minute-old fix stays YES.
			Assert.StartsWith ("Location: YES\nPos=48.85837,2.29448\nTime=", GeolocationManager.StatusMessage (Fix (48.85837, 4), 5));
			Assert.StartsWith ("Location: EXPIRED", GeolocationManager.StatusMessage (Fix (48.85837, 6), 5));
			Assert.StartsWith ("Location: YES", GeolocationManager.StatusMessage (Fix (48.85837, 600), 0));
		}

		[Fact]
		public void PlayBeepPlaysDtmf9OnTheNotificationStreamUntilItEnds() {
			// The 1.5 s sleep lets the 500 ms tone end and the generator be released before
			// Console.Out is restored.
			string sTrace	= ReadConsole (() => { GeolocationManager.PlayBeep (); Thread.Sleep (1500); });
			Assert.Contains ("Tone=Dtmf9 Stream=Notification Volume=70 DurationMs=500", sTrace);
			// Releasing the generator stops the tone; the timer may run a few ms short of its 500.
			Assert.InRange (int.Parse (Regex.Match (sTrace, @"Released after (\d+) ms").Groups[1].Value), 490, 1400);
		}
	}
}
