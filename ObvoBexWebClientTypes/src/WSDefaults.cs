/*
 * Defines a field-level attribute that attaches a short text label to enum members, the status
 * enumerations that carry that label alongside a Description, and reflection helpers that read
 * either annotation back. A caller passes an enum value to GetEnumDescription or GetTextValue;
 * each finds the member's field by the name ToString returns and reads the first attribute of the
 * wanted kind. UNSET_DATETIME is the sentinel date that record constructors elsewhere assign to a
 * date that has not been set.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace ObvoBex.WebClient.Types
{
    /// <summary>
    /// Restricted to fields, which covers enum members; GetTextValue reads it back through
    /// reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TextValueAttribute : Attribute
    {
        public string TextValue { get; set; }

        public TextValueAttribute(string textvalue)
        {
            this.TextValue = textvalue;
        }
    }

    public class WSDefaults
    {
        /// <summary>
        /// Values are fixed at 0 to 4, so these numbers stay the same even if members are
        /// reordered.
        /// </summary>
        public enum CameraHealthStatusEnum
        {
            [TextValue("OK")]
            [Description("The camera health status is determined to be ok.")]
            ok = 0, 

            [TextValue("warning")]
            [Description("The camera potentially has a problem.")]
            warning = 1,

            [TextValue("error")]
            [Description("The camera has a problem.")]
            error = 2,

            [TextValue("critical")]
            [Description("The camera has a serious problem.")]
            critical = 3,

            [TextValue("unknown")]
            [Description("The health status has not been set.")]
            unknown = 4
        }

        /// <summary>
        /// Members after Unknown = 0 are numbered implicitly, so Pending is 1 and Emergency is 5;
        /// inserting a member shifts every value after it.
        /// </summary>
        public enum VOIVerificationStatesEnum
        {

            [TextValue("Unknown")]
            [Description("Unknown")]
            Unknown = 0,

            [TextValue("Pending")]
            [Description("Pending")]
            Pending,

            [TextValue("Verified")]
            [Description("Verified")]
            Verified,

            [TextValue("Expired")]
            [Description("Expired")]
            Expired,

            [TextValue("Suspended")]
            [Description("Suspended")]
            Suspended,

            [TextValue("Emergency")]
            [Description("Emergency")]
            Emergency
        }

        /// <summary>
        /// Special access levels of a VOI record beside the numbered levels L1, L2, ...: the
        /// Unicode plate checkers add 48 and the resident level is 49.
        /// </summary>
        public enum FileVaultLevelEnum
        {
            eUNICODE = 48,
            eRESIDENT = 49
        }

        /// <summary>
        /// Members are numbered implicitly from Unknown = 0, so Pending is 1 and Dismiss is 10. The
        /// last two labels are lower case, unlike the others, so text compared against GetTextValue
        /// results must use the same case.
        /// </summary>
        public enum VerificationStatusEnum
        {
            [TextValue("Unknown")]
            [Description("Unknown state")]
            Unknown = 0,

            [TextValue("Pending")]
            [Description("The alert is waiting for verification.")]
            Pending,

            [TextValue("InProgress")]
            [Description("Someone has accepted the alert and is working on it.")]
            InProgress,

            [TextValue("Accept")]
            [Description("The alert has been accepted as valid alert.")]
            Accept,

            [TextValue("Reject")]
            [Description("The alert has been rejecect as invalid.")]
            Reject,

            [TextValue("AutoAccept")]
            [Description("The alert was auto accepted as there was a timeout.")]
            AutoAccept,

            [TextValue("AutoReject")]
            [Description("The alert was auto rejected as there was a timeout.")]
            AutoReject,

            [TextValue("ValidityCheck")]
            [Description("Check if the alert is still valid.")]
            ValidityCheck,

            [TextValue("Stale")]
            [Description("The system lost the alert for some reason, or there was a timeout that wasn't reported to all clients.")]
            Stale,

            [TextValue("notapplicable")]
            [Description("Verification for the alert is not required.")]
            NotApplicable,

            [TextValue("dismiss")]
            [Description("Verification can be removed from display lists.")]
            Dismiss
        }
        
        /// <summary>
        /// Finds the enum field whose name equals value.ToString(), so value must be a named member
        /// of its enum. Returns the first Description found, or the member name itself when a
        /// member has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }

        /// <summary>
        /// Uses the same lookup as GetEnumDescription, but a member without a TextValue yields an
        /// empty string rather than its name.
        /// </summary>
        public static String GetTextValue(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            TextValueAttribute[] attributes = (TextValueAttribute[])fi.GetCustomAttributes(typeof(TextValueAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].TextValue;
            else
                return "";
        }

        /// <summary>
        /// Sentinel that the WSVOICrimeDetails, WSVOI and WSVehicleDetection constructors store in
        /// their date properties. Its Kind is Unspecified, so comparisons against it should not
        /// convert it between time zones.
        /// </summary>
        public static DateTime UNSET_DATETIME = new DateTime(2099, 12, 31, 23, 59, 59);
    }
}
