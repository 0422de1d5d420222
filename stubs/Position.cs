// Stand-in for Xamarin.Geolocation's Position, PositionEventArgs, PositionErrorEventArgs and
// GeolocationError of Xamarin.Mobile, which no registry serves.
using System;

namespace Xamarin.Geolocation
{
	public class Position
	{
		public Position() {
		}

		public Position(Position oPosition) {
			Timestamp			= oPosition.Timestamp;
			Latitude			= oPosition.Latitude;
			Longitude			= oPosition.Longitude;
			Altitude			= oPosition.Altitude;
			Accuracy			= oPosition.Accuracy;
			AltitudeAccuracy	= oPosition.AltitudeAccuracy;
			Heading				= oPosition.Heading;
			Speed				= oPosition.Speed;
		}

		public DateTimeOffset Timestamp { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public double Accuracy { get; set; }
		public double AltitudeAccuracy { get; set; }
		public double Heading { get; set; }
		public double Speed { get; set; }
	}

	public class PositionEventArgs : EventArgs
	{
		/// <summary>
		/// A null position is accepted here; Xamarin.Mobile's constructor throws
		/// ArgumentNullException.
		/// </summary>
		public PositionEventArgs(Position oPosition) {
			Position	= oPosition;
		}

		public Position Position { get; private set; }
	}

	public enum GeolocationError { PositionUnavailable, Unauthorized }

	public class PositionErrorEventArgs : EventArgs
	{
		public PositionErrorEventArgs(GeolocationError eError) {
			Error	= eError;
		}

		public GeolocationError Error { get; private set; }
	}
}
