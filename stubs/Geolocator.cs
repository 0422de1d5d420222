// Stand-in for Xamarin.Geolocation.Geolocator of Xamarin.Mobile, which no registry serves. It has no
// GPS and filters nothing: while it listens, it passes on each fix and error that its Context is handed.
using System;
using Android.Content;

namespace Xamarin.Geolocation
{
	public class Geolocator
	{
		private readonly Context	m_oContext;

		public Geolocator(Context oContext) {
			m_oContext	= oContext;
		}

		public double DesiredAccuracy { get; set; }
		public bool IsGeolocationAvailable { get { return m_oContext.IsProviderEnabled; } }
		public bool IsGeolocationEnabled { get { return m_oContext.IsProviderEnabled; } }
		public bool IsListening { get; private set; }

		public event EventHandler<PositionEventArgs>		PositionChanged;
		public event EventHandler<PositionErrorEventArgs>	PositionError;

		public void StartListening(int iMinTime, double dMinDistance) {
			Console.WriteLine ("[Geolocator] StartListening MinTime=" + iMinTime + " MinDistance=" + dMinDistance);
			m_oContext.PositionReported	+= PassOnPosition;
			m_oContext.ErrorReported	+= PassOnError;
			IsListening					= true;
		}

		public void StopListening() {
			m_oContext.PositionReported	-= PassOnPosition;
			m_oContext.ErrorReported	-= PassOnError;
			IsListening					= false;
		}

		private void PassOnPosition(object sender, PositionEventArgs e) {
			PositionChanged?.Invoke (this, e);
		}

		private void PassOnError(object sender, PositionErrorEventArgs e) {
			PositionError?.Invoke (this, e);
		}
	}
}
