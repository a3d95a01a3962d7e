using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CLE.External.Api.Contracts.CommonTypes
{
    /// <summary>
    /// An unordered list of validation errors, to be wrapped in a broader request-specific root element.
    /// </summary>
    /// <remarks>
    /// This abstract top-level type for this set is required for the CLE-API schema,
    /// but should be replaced with a concrete type for a specific model.
    /// </remarks>

    [CollectionDataContract(Namespace = "http://www.engineering-group.example/CLE/2015/12")]
    public class Errors : List<Error>
    {
    }
}
