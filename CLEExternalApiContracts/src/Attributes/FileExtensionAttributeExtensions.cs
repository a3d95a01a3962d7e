/*
 * Turns an ImageFormat value into its file extension by finding the enum field of that name and
 * reading its FileExtension attribute, throwing ArgumentException when either lookup fails.
 */
using CLE.External.Api.Contracts.CommonTypes;
using System;
using System.Reflection;

namespace CLE.External.Api.Contracts.Attributes
{
    /// <summary>
    /// NOTE: Only use this on an ImageFormat.
    /// Extension methods for enums, and a function to obtain as custom attributes for enum items.
    /// </summary>
    public static class FileExtensionAttributeExtensions
    {
        /// <summary>
        /// Gets the value of a single specified custom attribute.
        /// If there are more than one attribute of the specified type applied to the specified type member,
        /// an exception occurs.
        /// </summary>
        /// <param name="imageFormat"></param>
        /// <returns></returns>
        public static string GetFileExtension(this ImageFormat imageFormat)
        {
            Type enumItemType = typeof(ImageFormat);
            // ToString gives the member name, e.g. tifffx, not the EnumMember wire value tiff-fx;
            // an undefined value such as (ImageFormat)99 gives "99", which matches no member and
            // leads to the first exception.
            string enumItemName = imageFormat.ToString();

            MemberInfo[] memInfo = enumItemType.GetMember(enumItemName);
            if ((memInfo == null) || (memInfo.Length == 0))
            {
                throw new ArgumentException("Unknown enum member for ImageFormat enum.");
            }

            // Inherited attributes are not searched; because AllowMultiple is true several could
            // be present, and only the first is used. For example, jpm yields ".jpg".
            object[] attributes = memInfo[0].GetCustomAttributes(typeof(FileExtensionAttribute), false);
            if ((attributes == null) || (attributes.Length == 0))
            {
                throw new ArgumentException("'" + enumItemName + " enum member does not have a custom attribute specified.");
            }
            return ((FileExtensionAttribute)attributes[0]).Extension;
        }
    }
}
