/*
 * Wraps a Xamarin.Mobile geolocator for Android. AndroidSetup must run first with a non-null
 * Context: it creates the geolocator once and subscribes to its error and position events, and
 * until then StartListening returns false. StartListening starts platform updates using the
 * minimum time and distance properties and can arm a one-shot timer that calls StopListening when
 * it expires. Each received position is wrapped, stored as LastPosition and raised again through
 * PositionChanged. Static helpers build a status text for a position and play a short tone.
 */
#region Using

using System;
using System.Runtime.CompilerServices;
using BririDex.Shared.Core.Diagnostics;
using BririDex.Shared.Core.Utilities;
using Android.Content;
using Android.Media;

using Xamarin.Geolocation;
using Timer = System.Timers.Timer;

#endregion

namespace BririDex.Shared.Core.Geolocation.XamarinMobile
{
	public class GeolocationManager : IGeolocationManager
	{
		public const int  NO_TIMEOUT_INTERVAL   = 0;
		/// <summary>
		/// Only this many positions are logged after each successful StartListening, which resets
		/// the counter.
		/// </summary>
		public const int  TRACE_FIRST_POSITIONS = 3;

		protected Xamarin.Geolocation.Geolocator		m_oGeoLocator;
        /// <summary>
        /// Null until the first position arrives. StopListening does not clear it, so it keeps the
        /// last fix across listening sessions.
        /// </summary>
        protected IGeolocationPosition                  m_oLastPosition;
        protected Timer									m_oTimer;

		protected int									m_iPositionsTracedSinceStartListening;

		#region Properties -------------------------------

		public IGeolocationPosition LastPosition
		{
			get
			{
				Logger.Trace ("[GeolocationManager:LastPosition] m_oLastPosition=" + StringUtilities.ForceString (m_oLastPosition));
				return m_oLastPosition;
			}
		}
		/// <summary>
		/// Passed to the geolocator as whole milliseconds, with the fraction cut off by the int
		/// cast, so the default of 1 s becomes 1000.
		/// </summary>
		public TimeSpan MinimumTimeForPositionChanged { get; set;} = TimeSpan.FromSeconds (1);
		/// <summary>
		/// Defaults to 0 and is passed unchanged as the distance argument of the geolocator's
		/// StartListening.
		/// </summary>
		public int      MinimumDistanceForPositionChanged   { get; set;}

		#endregion

		#region Event Handling Declaration ---------------

		protected virtual void OnPositionChanged(GeolocationPositionChangedEventArgs e) {
			// Copying the delegate to a local means a handler removed on another thread between
			// the null check and the call cannot cause a null reference.
			EventHandler<GeolocationPositionChangedEventArgs> handler = PositionChanged;
			if (handler != null) { handler (this, e); }
		}
		public event EventHandler<GeolocationPositionChangedEventArgs> PositionChanged;

		#endregion

		public GeolocationManager ()
		{
			Logger.Trace ("[GeolocationManager:GeolocationManager] Using Xamarin.Mobile");
		}

		public void AndroidSetup(Context oContext) {
			Logger.Trace ("[GeolocationManager:AndroidSetup]");

			// Xamarin.Mobile geolocation setup
			if( m_oGeoLocator == null && oContext != null) {
				// Once a geolocator exists, later calls do nothing, even with another context, so
				// the handlers below are subscribed only once.
				Logger.Trace ("[GeolocationManager:AndroidSetup] Initializing");
				m_oGeoLocator = new Xamarin.Geolocation.Geolocator (oContext);
				InitializeGeolocator ();
			}
		}


		protected bool InitializeGeolocator() {
			return InitializeGeolocator (10);
		}

		protected bool InitializeGeolocator(int iDesiredAccuracy) {
			bool success 								= false;
			Logger.Trace ("[GeolocationManager:InitializeGeolocator]");

			if (m_oGeoLocator != null) {
				m_oGeoLocator.DesiredAccuracy	= iDesiredAccuracy;
				// Each call adds another subscription, so running it twice on one geolocator would
				// raise PositionChanged twice for each fix.
				m_oGeoLocator.PositionError		+= HandleXMListeningError;
				m_oGeoLocator.PositionChanged	+= HandleXMPositionChanged;

				success							= true;
			}
			return success;
		}

		#region IGeolocationManager Members -------

		public bool StartListening() {
			return StartListening (NO_TIMEOUT_INTERVAL);
		}

		public bool StartListening(int iTimeoutInSeconds) {
			bool success									= false;

			Logger.Trace ("[GeolocationManager:StartListening] iTimeoutInSeconds=" + iTimeoutInSeconds);

			// A negative timeout is a stop request: listening stops and the method returns false.
			if (iTimeoutInSeconds < 0) {
				StopListening ();
			}

			if (m_oGeoLocator != null && iTimeoutInSeconds >= 0) {
				Logger.Trace ("[GeolocationManager:StartListening] m_oGeoLocator.IsGeolocationAvailable=" + m_oGeoLocator.IsGeolocationAvailable.ToString());
				Logger.Trace ("[GeolocationManager:StartListening] m_oGeoLocator.IsGeolocationEnabled=" +   m_oGeoLocator.IsGeolocationEnabled.ToString());

				// When geolocation is unavailable, the method returns false and leaves the timer
				// and the trace counter untouched.
				if (!m_oGeoLocator.IsGeolocationAvailable)
				{
					// Something must be wrong!
					Logger.Trace ("[GeolocationManager:StartListening] Geolocation unavailable" );
				}
				else
				{
					m_iPositionsTracedSinceStartListening	= 0;

					// An active session is not restarted, so changed minimum time or distance
					// values take effect only after a stop; the timer is re-armed either way.
					if (!m_oGeoLocator.IsListening)
					{
						m_oGeoLocator.StartListening(
							(int)this.MinimumTimeForPositionChanged.TotalMilliseconds,
							this.MinimumDistanceForPositionChanged);					
						
						Logger.Trace ("[GeolocationManager:StartListening] Started Listening!");
					}
					else
					{
						// Already listening
						Logger.Trace ("[GeolocationManager:StartListening] Already Listening!");						
					}

					// For example, StartListening(30) arms a 30 s one-shot stop.
					// NO_TIMEOUT_INTERVAL (0) only cancels a pending timer, so listening then runs
					// until StopListening is called.
					StartTimer (iTimeoutInSeconds);
					success										= true;
				}
			}

			Logger.Trace ("[GeolocationManager:StartListening] bStarted=" + success.ToString ());
			return success;
		}

		public void StopListening() {

			Logger.Trace ("[GeolocationManager:StopListening]");
			// Cancelling the timer first means a manual stop is not followed by a second stop when
			// a pending timeout expires.
			StopTimer ();

			Logger.Trace ("[GeolocationManager:StopListening] Null check");
			if (m_oGeoLocator != null) {
				Logger.Trace ("[GeolocationManager:StopListening] IsListening=" + m_oGeoLocator.IsListening.ToString());
				if (m_oGeoLocator.IsListening) {
					m_oGeoLocator.StopListening ();
					Logger.Trace ("[GeolocationManager:StopListening] Stopped");
				}
			} else {
				Logger.Trace ("[GeolocationManager:StopListening] NULL!");
			}
		}
		#endregion

		private void HandleXMListeningError (object sender, PositionErrorEventArgs e) {
			Logger.Trace ("[GeolocationManager:HandleXMListeningError] ERROR=" + e.Error.ToString());
		}

		private void HandleXMPositionChanged (object sender, Xamarin.Geolocation.PositionEventArgs e) {

			// Null events or positions are ignored, and LastPosition keeps its previous value.
			if(e != null && e.Position != null)
			{
				if(m_iPositionsTracedSinceStartListening < TRACE_FIRST_POSITIONS)
				{
					Logger.Trace ("[GeolocationManager:HandleXMPositionChanged] e.Position=" + e.Position.Latitude + "," + e.Position.Longitude +
						","  + e.Position.Timestamp);
					m_iPositionsTracedSinceStartListening++;
				}

				m_oLastPosition															= new GeolocationPosition( e.Position );

				// LastPosition is updated before the event is raised, so handlers that read
				// LastPosition see the position they were given.
				this.OnPositionChanged (new GeolocationPositionChangedEventArgs  {                                                       
					Position																= m_oLastPosition,
				});
			}
		}

		/// <summary>
		/// Always stops the old timer first, so at most one timeout is ever pending; synchronized with
		/// StopTimer and OnTimedEvent, which run on other threads.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected bool StartTimer(int iTimeout) {
			bool success									= false;

			Logger.Trace ("[GeolocationManager:StartTimer] iTimeout=" + iTimeout);
			StopTimer();

			// Set interval and duration
			if (iTimeout > 0) {
				// Seconds are converted to milliseconds, so 30 becomes 30000.
				m_oTimer	= new System.Timers.Timer (iTimeout * 1000);

				m_oTimer.Elapsed   += OnTimedEvent;
				m_oTimer.AutoReset = false; // Iterate once
				m_oTimer.Start();

				success										= true;
				Logger.Trace ("[GeolocationManager:StartTimer] Started Now=" + DateTime.Now);
			}

			Logger.Trace ("[GeolocationManager:StartTimer] bStarted=" + success.ToString());
			return success;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void StopTimer() {
			Logger.Trace ("[GeolocationManager:StopTimer]");

			if (m_oTimer != null) {
				// The field is set to null afterwards, so an Elapsed callback already queued for
				// this timer fails the source check in OnTimedEvent.
				m_oTimer.Stop ();
				m_oTimer.Dispose ();
				m_oTimer	= null;
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread, not the UI thread; a timer that has since been replaced or
		/// stopped no longer stops listening.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnTimedEvent (Object source, System.Timers.ElapsedEventArgs e) {
			Logger.Trace ("[GeolocationManager:OnTimedEvent] Expired=" + e.SignalTime);

			if (m_oGeoLocator != null && source == m_oTimer) {
				Logger.Trace ("[GeolocationManager:OnTimedEvent] Stop listening");
				// StopListening calls StopTimer, which locks the same object. The monitor is
				// reentrant, so this does not deadlock.
				StopListening ();
			}
		}

		/// <summary>
		/// The expiry limit is in minutes, and a value of 0 or less disables expiry. With 5 and a
		/// fix 400 s old, 400 &gt; 300 gives "Location: EXPIRED".
		/// </summary>
		public static string StatusMessage(Position oPosition, int iPositionExpirationTimout) {
			string sMessage						= "Location: NO";

			if (oPosition != null) {
				TimeSpan oPositionAge		= DateTime.UtcNow - oPosition.Timestamp;
				bool bPositionExpired		= false;

				if (iPositionExpirationTimout > 0)
					bPositionExpired	= ( oPositionAge.TotalSeconds > iPositionExpirationTimout * 60 );

				if (bPositionExpired) {
					sMessage					= "Location: EXPIRED";					
				}
				else {
					sMessage					= "Location: YES";
				}

				// "N5" prints five decimal places with the current culture's separators, for
				// example 48.12345.
				sMessage					= sMessage + 
					"\nPos=" + oPosition.Latitude.ToString("N5") + "," + oPosition.Longitude.ToString("N5") +
					"\nTime=" + oPosition.Timestamp.ToString();
			}
			Logger.Trace ("[GeolocationManager:StatusMessage] sMessage=" + sMessage);
			return sMessage;
		}

		public static void PlayBeep() {
			Logger.Trace ("[GeolocationManager:PlayBeep]");
			try
			{
				// Released only once the 500 ms tone has played out, as releasing it stops the tone.
				ToneGenerator tg = new ToneGenerator (Android.Media.Stream.Notification, 70);
				tg.StartTone (Tone.Dtmf9, 500);
				System.Threading.Tasks.Task.Delay (500).ContinueWith (oTask => tg.Dispose ());
			} 
			catch (Exception e)
			{
				// Failures are only logged and never thrown to the caller.
				Logger.Trace ("[GeolocationManager:PlayBeep] EXCEPTION E=" + e.ToString ());
			}		
		}
	}
}
