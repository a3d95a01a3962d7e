namespace LPRCommon.Utility
{
    public static class StringFormattingClass
    {
        /// <summary>A number plate as shown to an operator: trimmed and upper case; null shows as "".</summary>
        public static string FormatNumberPlate(string numberPlate)
        {
            return numberPlate == null ? "" : numberPlate.Trim().ToUpperInvariant();
        }
    }
}
