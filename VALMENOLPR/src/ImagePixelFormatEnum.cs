namespace VALMENO.LPR
{
    /// <summary>
    /// Enumerates the color pixel formats
    /// </summary>
    public enum ImagePixelFormatEnum
    {
        /// <summary>
        /// No pixel format
        /// </summary>
        NONE,

        /// <summary>
        /// Grayscale - the intensity of a pixel is expressed within a given range (between 0 and 255 for a 8 bits/pixels graylevel image 
        /// </summary>
        GRAYSCALE,

        /// <summary>
        ///  RGB 24 bits per pixel (writes Red, Green and Blue on every 8 bits integer value )
        /// </summary>
        RGB24,

        /// <summary>
        /// RGB with alpha channel 32 bits per pixel (writes Red, Green, Blue and Alpha in  on every 8bits integer value)
        /// </summary>
        RGBA,

        /// <summary>
        /// YUV 12 bits per pixel but native color unit is 2x2 pixels in format Y Y Y Y U V (6bytes)
        /// </summary>
        YUV420
    }
}
