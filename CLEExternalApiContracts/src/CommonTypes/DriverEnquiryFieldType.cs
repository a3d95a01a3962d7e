/*
 * Byte-sized enum: None is 0 and IdentityNumber is 1.
 */
namespace CLE.External.Api.Contracts.CommonTypes
{
	public enum DriverEnquiryFieldType : byte
	{
        None,

		IdentityNumber
	}

}
