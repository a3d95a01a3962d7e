/*
 * Holds per-installation branding: a branding choice and one logo per choice, with GetLogo
 * returning the logo that matches the current choice. One shared instance is created when the type
 * is first used and is reached through GlobalApplicationConfig.
 */
using System.Drawing;

using LPRCommon.Properties;

namespace LPRCommon.Config
{
    /// <summary>
    /// This class holds configuration properties that are specific to a customer installation. eg. The logo to display on the main form and properties related to the names of the our collaborators.
    /// </summary>
    public class ApplicationConfig
    {
        public enum ApplicationBrandingEnum
        {
            Default = 0,
            Edge = 1,
            NorviVio = 2,
            ADT = 3,
            Custom = 4
        }

        /// <summary>
        /// The constructor sets this to Default; a value outside the declared members falls through
        /// to the default logo in GetLogo.
        /// </summary>
        public ApplicationBrandingEnum ApplicationBranding { get; set; }

        protected Bitmap _DefaultLogo;
        protected Bitmap _EdgeLogo;
        protected Bitmap _NorviVioLogo;
        protected Bitmap _ADTLogo;
        protected Bitmap _CustomLogo;

        public Bitmap CustomLogo
        {
            get { return _CustomLogo; }
            set
            {
                // Assigning null restores the default logo instead of storing null, so clearing
                // the custom logo falls back to the default image.
                if (value == null)
                    _CustomLogo = _DefaultLogo;
                else
                    _CustomLogo = value;

            }
        }

        public Bitmap GetLogo()
        {
            switch (ApplicationBranding)
            {
                
                case ApplicationBrandingEnum.NorviVio: return _NorviVioLogo; 
                case ApplicationBrandingEnum.ADT: return _ADTLogo; 
                case ApplicationBrandingEnum.Edge: return _EdgeLogo; 
                case ApplicationBrandingEnum.Default: return _DefaultLogo; 
                case ApplicationBrandingEnum.Custom: return _CustomLogo;
                default: return _DefaultLogo;
            }
        }

        public int FirstRun { get; set; }

        public ApplicationConfig()
        {
            _DefaultLogo = Resources.Logo400 ?? new Bitmap(400, 100); // the logo art does not ship: a blank placeholder
            _ADTLogo = Resources.Logo400;
            _EdgeLogo = Resources.EdgeLogo400;
            _NorviVioLogo= Resources.NorviVioLogo400;
            // The custom slot starts with a different resource from the default one, so Custom
            // branding shows that image until CustomLogo is assigned; two other brandings share
            // the default resource.
            _CustomLogo = Resources.EdgeLogo400 ?? _DefaultLogo;

            ApplicationBranding = ApplicationBrandingEnum.Default;

            FirstRun = 0;
        }

        public static ApplicationConfig GlobalApplicationConfig = new ApplicationConfig();


    }
}
