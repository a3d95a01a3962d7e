/*
 * Groups the caption fields drawn onto captured images behind one Enabled switch; a new instance
 * is disabled and has an empty field list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LPRCommon.Utility;

namespace LPRCommon.Config
{
    [Serializable]
    [XmlInclude(typeof(ImageAnnotationField))]
    public class ImageAnnotateSettings
    {
        public bool Enabled;
        public List<ImageAnnotationField> Fields;

        public ImageAnnotateSettings()
        {
            Enabled = false;
            Fields = new List<ImageAnnotationField>();
        }
    }
}
