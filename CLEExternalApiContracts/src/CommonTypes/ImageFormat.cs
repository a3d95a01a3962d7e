/*
 * Lists image encodings; as a DataContract enum, only members marked EnumMember can be serialized,
 * and each carries a FileExtension for GetFileExtension.
 */
using CLE.External.Api.Contracts.Attributes;
using System.Runtime.Serialization;

namespace CLE.External.Api.Contracts.CommonTypes
{
	/// <summary>
    /// A mediatype from IANA.
	/// </summary>
	/// <remarks>
	/// http://www.iana.org/assignments/media-types/index.html
	/// </remarks>
    /// <remarks>
    /// Note: Only use Extension method for value(s) with FileExtensionAttribute.
    /// </remarks>
	[DataContract]
	public enum ImageFormat
	{
		[EnumMember, FileExtension(".fits")]
		fits,
		[EnumMember, FileExtension(".g3")]
		g3fax,
		[EnumMember, FileExtension(".gif")]
		gif,
		[EnumMember, FileExtension(".ief")]
		ief,
		[EnumMember, FileExtension(".jp2")]
		jp2,
		/// <summary>
		/// jpeg and jpm share ".jpg", and tiff and tifffx share ".tiff", so an extension does not
		/// map back to a single format.
		/// </summary>
		[EnumMember, FileExtension(".jpg")]
        jpeg,
		[EnumMember, FileExtension(".jpg")]
		jpm,
		[EnumMember, FileExtension(".jpx")]
		jpx,
		[EnumMember, FileExtension(".png")]
		png,
		[EnumMember, FileExtension(".t38")]
		t38,
        [EnumMember, FileExtension(".tiff")]
        tiff,
		/// <summary>
		/// The wire value is tiff-fx, while ToString still gives tifffx.
		/// </summary>
		[EnumMember(Value = "tiff-fx"), FileExtension(".tiff")]
        tifffx,
		[EnumMember(Value = "x-MS-bmp"), FileExtension(".bmp")]
        xMSbmp
	}
}
