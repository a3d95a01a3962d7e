/*
 * Describes one caption drawn on images: its text, position, colours, and a font stored as
 * "family,size" text. The colours are XmlIgnore'd and serialized through int ARGB properties, so
 * Color.Yellow is written as -256.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using System.Xml;
using System.Globalization;

namespace LPRCommon.Config
{
    /// <summary>
    /// Config class for Image Annotations
    /// </summary>
    [Serializable]
    public class ImageAnnotationField
    {
        [XmlIgnore]
        public Color LabelColor { get; set; }
        [XmlElement("LabelColorInt")]
        public int LabelColorAsArgb
        {
            get { return LabelColor.ToArgb(); }
            set { LabelColor = Color.FromArgb(value); }
        }

        public float PositionX;
        public float PositionY;
        public string Label ; // text to insert into the image
        [XmlIgnore]
        public Color BorderColor ;
        [XmlElement("BorderColorInt")]
        public int BorderColorAsArgb
        {
            get { return BorderColor.ToArgb(); }
            set { BorderColor = Color.FromArgb(value); }
        }
        public string Name ; // label for internal references, not used to draw anything
        public string Font ;

        public ImageAnnotationField()
        {
            LabelColor = Color.Yellow;
            PositionX = 0;
            PositionY = 0;
            Label = "";
            BorderColor = Color.Black;
            Name = "Annotate 1";
            Font = "Arial,26";

        }

        /// <summary>
        /// Splits Font on commas. Exactly two parts give that family at the parsed size in points,
        /// falling back to size 26 if the size does not parse, so "Arial,abc" gives Arial 26. Any
        /// other number of parts gives Arial 26.
        /// </summary>
        public Font GetFont()
        {
            string s1 = this.Font;
            string[] sa1 = s1.Split(',');
            if (sa1.Length == 2)
            {
                float f1;
                if (!float.TryParse(sa1[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f1))
                    f1 = 26;
                return new System.Drawing.Font(sa1[0], f1);
            }
            else
            {
                return new System.Drawing.Font("Arial", 26);
            }

        }

        public void SetFont(Font f)
        {
            this.Font = f.FontFamily.Name + "," + f.Size.ToString(CultureInfo.InvariantCulture);
        }
    }

}
