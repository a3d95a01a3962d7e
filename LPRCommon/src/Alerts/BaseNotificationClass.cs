/*
 * Base for notification senders: it holds the detection and the optional matched watch-list
 * vehicle that template placeholders are filled from.
 */
using LPRCommon.Utility.ErrorHandler;

namespace LPRCommon.Alerts
{
    public class BaseNotificationClass
    {
        protected DetectionResult Result;
        protected VehicleOfInterest VOI;

        public BaseNotificationClass()
        {
            Result = null;
            VOI = null;
        }

        /// <summary>
        /// Fills the template with values from Result and VOI through SubstituteTemplateBaseClass,
        /// URL-encoding them when asked. It returns an empty string whenever Result is null,
        /// whatever the substitution produced.
        /// </summary>
        protected string ReplaceFields(string body, bool UseURLEncoding = false)
        {
            string retval = "";
            SubstituteTemplateBaseClass s = new SubstituteTemplateBaseClass()
            {
                UseURLEncoding = UseURLEncoding
            };
            retval = s.ReplaceFields(body, Result, VOI);

            if (Result == null)
                return "";

            return retval;
        }
    }
}
