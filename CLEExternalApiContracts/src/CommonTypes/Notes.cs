using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CLE.External.Api.Contracts.CommonTypes {

	/// <summary>
	/// An unordered collection of strings that function as validation warnings or other notes.
	/// </summary>
	/// <remarks>
	/// This type is required to to me made concrete for CLE-API, but can be
	/// replaced for a service-specific notes schema.
	/// </remarks>
	[CollectionDataContract(Namespace = "http://www.engineering-group.example/CLE/2015/12")]
	public class Notes : List<string>
	{}
}
