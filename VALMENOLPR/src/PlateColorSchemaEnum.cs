namespace VALMENO.LPR
{
    /// <summary>
    /// license plate colorschema enum. 
    /// </summary>
    public enum PlateColorSchemaEnum
    {
        /// <summary>
        /// Undefined plate type
        /// </summary>
        Undefined,

        /// <summary>
        /// Dark on light background
        /// </summary>
        BlackOnWhite ,

        /// <summary>
        /// Light on dark background
        /// </summary>
        WhiteOnBlack,

        /// <summary>
        /// Both light and dark plates
        /// </summary>
        All ,
    }
}
