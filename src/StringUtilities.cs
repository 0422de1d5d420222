using System.Linq;
using System.Reflection;

namespace BririDex.Shared.Core.Utilities
{
	public static class StringUtilities
	{
		/// <summary>
		/// The object's ToString(), or an empty string for null.
		/// </summary>
		public static string ForceString(object oObject) {
			return oObject == null ? string.Empty : oObject.ToString ();
		}

		/// <summary>
		/// Each public instance property of the object as Name=Value, joined by ", ".
		/// </summary>
		public static string GetProperties(object oObject) {
			return string.Join (", ", oObject.GetType ().GetProperties (BindingFlags.Public | BindingFlags.Instance)
				.Select (oProperty => oProperty.Name + "=" + oProperty.GetValue (oObject)));
		}
	}
}
