using System;

namespace BririDex.Shared.Core.Geolocation
{
	/// <summary>
	/// The platform-free surface of a geolocation manager; platform setup stays on the implementation.
	/// </summary>
	public interface IGeolocationManager
	{
		IGeolocationPosition LastPosition { get; }
		TimeSpan MinimumTimeForPositionChanged { get; set; }
		int MinimumDistanceForPositionChanged { get; set; }

		event EventHandler<GeolocationPositionChangedEventArgs> PositionChanged;

		bool StartListening();
		bool StartListening(int iTimeoutInSeconds);
		void StopListening();
	}
}
