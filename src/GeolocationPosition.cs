/*
 * Adapts the Xamarin.Geolocation Position to IGeolocationPosition. It derives from Position and
 * implements each interface property explicitly by returning the matching base value.
 * GeolocationManager builds one from every received fix.
 */
using BririDex.Shared.Core.Utilities;
using Xamarin.Geolocation;

namespace BririDex.Shared.Core.Geolocation.XamarinMobile
{
    public class GeolocationPosition : Position, IGeolocationPosition
    {
        public GeolocationPosition () : base ()
        {
        }

        /// <summary>
        /// Builds the object through the base constructor that takes an existing platform Position.
        /// </summary>
        public GeolocationPosition(Position oPosition) : base(oPosition) 
        {
        }

        #region IGeolocationPosition Members

        /// <summary>
        /// These members are explicit implementations, so they are reachable only through an
        /// IGeolocationPosition reference. Through the class itself, the base properties are used
        /// directly.
        /// </summary>
        double IGeolocationPosition.Accuracy {
            get { return base.Accuracy; }
        }

        double IGeolocationPosition.Altitude {
            get { return base.Altitude; }
        }

        double IGeolocationPosition.AltitudeAccuracy {
            get { return base.AltitudeAccuracy; }
        }

        double IGeolocationPosition.Heading {
            get { return base.Heading; }
        }

        double IGeolocationPosition.Latitude {
            get { return base.Latitude; }
        }

        double IGeolocationPosition.Longitude {
            get { return base.Longitude; }
        }

        double IGeolocationPosition.Speed {
            get { return base.Speed; }
        }

        System.DateTimeOffset IGeolocationPosition.Timestamp {
            get { return base.Timestamp; }
        }

        #endregion

        public override string ToString()
        {
            // Returns the text built by StringUtilities.GetProperties for this object instead of
            // the default type name.
            return StringUtilities.GetProperties(this);
        }
    }
}
