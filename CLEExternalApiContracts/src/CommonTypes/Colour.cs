/*
 * Lists vehicle colours used by PlateRead.Colour; with no DataContract on the enum, the serializer
 * writes member names, so renaming a member changes the XML.
 */
namespace CLE.External.Api.Contracts.CommonTypes
{
	///<summary>
	/// A vehicle colour.
	/// </summary>
	/// <remarks>
	/// While care has been exercised in choosing colours that are distinct, the decision of one colour instead
	/// of another can be a purely subjective choice.
	/// </remarks>
	/// <remarks>
	/// lightPurple -> lavendar
	/// </remarks>
	public enum Colour
	{
		/// <summary>
		/// Numeric values follow declaration order from red = 0, so inserting a member shifts every
		/// later one.
		/// </summary>
		red,
		lightRed,
		darkRed,
		orange,
		lightOrange,
		darkOrange,
		yellow,
		lightYellow,
		darkYellow,
		green,
		lightGreen,
		darkGreen,
		blue,
		lightBlue,
		darkBlue,
		violet,
		purple,
		lightPurple,
		darkPurple,
		grey,
		lightGrey,
		darkGrey,
		gold,
		silver,
		white,
		black,
		brown,
		lightBrown,
		darkBrown,
		magenta,
		turquoise
	}
}
