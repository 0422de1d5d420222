/*
 * Carries the platform-free position that a PositionChanged event hands out.
 */
using System;

namespace BririDex.Shared.Core.Geolocation
{
	public class GeolocationPositionChangedEventArgs : EventArgs
	{
		public IGeolocationPosition Position { get; set; }
	}
}
