// Stand-in for Android.Content.Context of Mono.Android, which no registry serves and which needs a
// device. It plays the device and its location provider: a run hands in fixes and errors, and can
// switch the provider off.
using System;
using Xamarin.Geolocation;

namespace Android.Content
{
	public class Context
	{
		internal event EventHandler<PositionEventArgs>		PositionReported;
		internal event EventHandler<PositionErrorEventArgs>	ErrorReported;

		/// <summary>
		/// Whether the location provider is on; it is on until a run switches it off.
		/// </summary>
		public bool IsProviderEnabled { get; set; } = true;

		public void ReportPosition(Position oPosition) {
			PositionReported?.Invoke (this, new PositionEventArgs (oPosition));
		}

		public void ReportError(GeolocationError eError) {
			ErrorReported?.Invoke (this, new PositionErrorEventArgs (eError));
		}
	}
}
