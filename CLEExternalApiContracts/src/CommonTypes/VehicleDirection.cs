/*
 * Direction of a sighted vehicle as held in PlateRead; each member has EnumMember without a Value,
 * so its name is its XML text.
 */
using System.Runtime.Serialization;

namespace CLE.External.Api.Contracts.CommonTypes
{
	[DataContract]
	public enum VehicleDirection
	{
		/// <summary>
		/// The number plate recognised is of a vehicle coming towards the camera.
		/// </summary>
		[EnumMember]towards,

		/// <summary>
		/// The number plate recognised is of a vehicle going away from the camera.
		/// </summary>
		[EnumMember]away,

		/// <summary>
		/// The vehicle direction cannot be ascertained, e.g. because the facility only has
		/// one lane.
		/// </summary>
		[EnumMember]unknown
	}
}
