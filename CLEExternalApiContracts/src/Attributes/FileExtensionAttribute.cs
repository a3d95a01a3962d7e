/*
 * Tags an enum field with a file-extension string, which GetFileExtension reads back by
 * reflection.
 */
using System;

namespace CLE.External.Api.Contracts.Attributes
{
    /// <summary>
    /// Holds a string type of file extension for Image format.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FileExtensionAttribute : Attribute
    {
        public string Extension { get; private set; }

        public FileExtensionAttribute()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// The value is stored as given, without adding or checking a leading dot.
        /// </summary>
        public FileExtensionAttribute(string extension)
        {
            Extension = extension;
        }
    }
}
