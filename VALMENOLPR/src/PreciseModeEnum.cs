namespace VALMENO.LPR
{
    /// <summary>
    /// Recognition precision mode enum. 
    /// </summary>
    public enum PreciseModeEnum
    {
        /// <summary>
        /// Default precise, recommended for normal situation
        /// </summary>
        Normal ,

        /// <summary>
        /// Fast, recommended for barrier entrance
        /// </summary>
        Mode1,

        /// <summary>
        /// Precise, recommended for barrier exit
        /// </summary>
        Mode2,

        /// <summary>
        /// For night situation 
        /// </summary>
        Night,

        /// <summary>
        /// Low speed and high precise
        /// </summary>
        Mode3,
    }
}
