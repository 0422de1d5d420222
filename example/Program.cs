// Does the app's part: sets up a GeolocationManager on the stand-in Context, hands it each argument
// lat,lon,minutes-old as a fix (or "error" as a position error) and waits out the timeout.
using System;
using System.Globalization;
using System.Threading;
using Android.Content;
using BririDex.Shared.Core.Geolocation;
using BririDex.Shared.Core.Geolocation.XamarinMobile;
using Xamarin.Geolocation;

const int TIMEOUT_SECONDS	= 2;

Context oContext					= new Context ();
GeolocationManager oManager			= new GeolocationManager ();
oManager.PositionChanged			+= (sender, e) => {
	IGeolocationPosition oPosition	= e.Position;
	Console.WriteLine ("PositionChanged: " + oPosition.Latitude + "," + oPosition.Longitude + " at " + oPosition.Timestamp);
};
oManager.AndroidSetup (oContext);
Console.WriteLine ("StartListening=" + oManager.StartListening (TIMEOUT_SECONDS));

foreach (string sArgument in args) {
	if (sArgument == "error") {
		oContext.ReportError (GeolocationError.PositionUnavailable);
		continue;
	}
	string[] asValues				= sArgument.Split (',');
	oContext.ReportPosition (new Position {
		Latitude	= double.Parse (asValues[0], CultureInfo.InvariantCulture),
		Longitude	= double.Parse (asValues[1], CultureInfo.InvariantCulture),
		Timestamp	= DateTimeOffset.UtcNow.AddMinutes (-double.Parse (asValues[2], CultureInfo.InvariantCulture)),
	});
}

Console.WriteLine (GeolocationManager.StatusMessage (oManager.LastPosition as Position, 5));
GeolocationManager.PlayBeep ();
Thread.Sleep ((TIMEOUT_SECONDS + 1) * 1000);
