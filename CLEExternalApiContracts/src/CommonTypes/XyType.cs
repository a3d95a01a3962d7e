namespace CLE.External.Api.Contracts.CommonTypes
{
	/// <summary>
	/// The type of coordinates indicating the location where the vehicle has been detected.
	/// </summary>
	/// <remarks>
	/// Use WGS84 for GPS coordinates.
	/// </remarks>
	public enum XyType
	{
		/// <summary>
		/// Ordnance Survey (British national) grid system
		/// </summary>
		/// <remarks>
		/// http://en.wikipedia.org/wiki/Ordnance_Survey_National_Grid
		/// </remarks>
		OSGB,

		/// <summary>
		/// World Geodetic System 1984, latest revision.
		/// This is the reference coordinate system used by GPS,
		/// and so is a common type for ANPR sightings.
		/// </summary>
		/// <remarks>
		/// http://w3.org/2003/01/geo/wgs84_pos
		/// </remarks>
		WGS84,
	}
}
