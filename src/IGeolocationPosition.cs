using System;

namespace BririDex.Shared.Core.Geolocation
{
	/// <summary>
	/// A position fix, free of any platform's position type.
	/// </summary>
	public interface IGeolocationPosition
	{
		double Accuracy { get; }
		double Altitude { get; }
		double AltitudeAccuracy { get; }
		double Heading { get; }
		double Latitude { get; }
		double Longitude { get; }
		double Speed { get; }
		DateTimeOffset Timestamp { get; }
	}
}
