/*
 * Wraps an ImageType list in its own contract element.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CLE.External.Api.Contracts.CommonTypes {
    /// <summary>
    /// Used for XML serialization/deserialization of an array.
    /// There is no way in .NET to suppress outer tags for an array yet.
    /// </summary>
    [DataContract(Name = "ImageTypeArray", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
    public class ImageTypeArray {
        /// <summary>
        /// DataContractSerializer does not run constructors when deserializing, so ImageType can
        /// still be null after a read if the element is absent.
        /// </summary>
        public ImageTypeArray () {
            ImageType = new List<ImageType>();
        }

        [DataMember(Order = 1, EmitDefaultValue = false)]
        public List<ImageType> ImageType { get; set; }
    }

}
