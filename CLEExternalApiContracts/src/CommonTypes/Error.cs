/*
 * Carries one error as a name plus a description, in a different namespace from the ANPR records.
 */
using System.Runtime.Serialization;

namespace CLE.External.Api.Contracts.CommonTypes {
	/// <summary>
	/// Holds an error.  Client should be able to interpret this based on the string name, and potentially
	/// some more specific error codes in the future.
	/// </summary>
	/// <remarks>
	/// Consumers should never display the Description field to users as it has no
	/// internationalisation support, but the ErrorName can be used to look-up a regional translation.
	/// The description field is constant, and can be changed in any new version of the API.
	/// </remarks>
	[DataContract(Namespace = "http://www.engineering-group.example/CLE/2015/12")]
	public class Error
	{
		/// <summary>
		/// No EmitDefaultValue is set, so both members are always written, a null one as a nil
		/// element; ErrorName comes first with Order 0.
		/// </summary>
		[DataMember(Order = 0)]
		public string ErrorName { get; set; }
		/// <remarks>
		/// ErrorDescription is visible to XML consumers
		/// </remarks>
        [DataMember(Order = 1)]
		public string ErrorDescription { get; set; }
	}
}
