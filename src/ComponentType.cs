/*
 * Describes a component's kind and appearance as strings for XML serialization. Each layout,
 * colour, font and image setting becomes an attribute of a ComponentType element, and the kind
 * becomes the element's text. No value is parsed or checked here, so any string, including an
 * empty one, round-trips unchanged.
 */
using System.Xml.Serialization;

namespace QuaviRio
{
    [XmlRoot("ComponentType")]
    public class ComponentType
    {
        string _Left;
        string _Top;
        string _Width;
        string _Height;
        string _TextAlign;
        string _ForeColor;
        string _BackColor;
        string _BorderStyle;
        string _FontStyle;
        string _FontSize;
        string _FontFamily;
        string _type;
        string _ImagePath;
        string _ImageSizeMode;
        string _DesiredCharacterSpan;
        string _DesiredRTFFontSize;

        [XmlAttribute("Left")]
        public string Left { get => _Left; set => _Left = value; }
        [XmlAttribute("Top")]
        public string Top { get => _Top; set => _Top = value; }
        [XmlAttribute("Width")]
        public string Width { get => _Width; set => _Width = value; }
        [XmlAttribute("Height")]
        public string Height { get => _Height; set => _Height = value; }
        [XmlAttribute("TextAlign")]
        public string TextAlign { get => _TextAlign; set => _TextAlign = value; }
        [XmlAttribute("ForeColor")]
        public string ForeColor { get => _ForeColor; set => _ForeColor = value; }
        [XmlAttribute("BackColor")]
        public string BackColor { get => _BackColor; set => _BackColor = value; }
        [XmlAttribute("BorderStyle")]
        public string BorderStyle { get => _BorderStyle; set => _BorderStyle = value; }
        [XmlAttribute("FontStyle")]
        public string FontStyle { get => _FontStyle; set => _FontStyle = value; }
        [XmlAttribute("FontSize")]
        public string FontSize { get => _FontSize; set => _FontSize = value; }
        [XmlAttribute("FontFamily")]
        public string FontFamily { get => _FontFamily; set => _FontFamily = value; }
        [XmlAttribute("ImagePath")]
        public string ImagePath { get => _ImagePath; set => _ImagePath = value; }
        [XmlAttribute("ImageSizeMode")]
        public string ImageSizeMode { get => _ImageSizeMode; set => _ImageSizeMode = value; }
        [XmlAttribute("DesiredCharacterSpan")]
        public string DesiredCharacterSpan { get => _DesiredCharacterSpan; set => _DesiredCharacterSpan = value; }
        [XmlAttribute("DesiredRTFFontSize")]
        public string DesiredRTFFontSize { get => _DesiredRTFFontSize; set => _DesiredRTFFontSize = value; }

        /// <summary>
        /// XmlText stores the kind as the element's inner text rather than as an attribute, so a
        /// kind of Label with a Left of 10 serializes as an element that carries a Left attribute
        /// of 10 and has the text Label.
        /// </summary>
        [XmlText()]
        public string type { get => _type; set => _type = value; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object before it
        /// sets properties from the XML.
        /// </summary>
        public ComponentType()
        {
        }
    
        /// <summary>
        /// Sets only the kind and the four position and size values. The colour, font, image and
        /// other settings stay null, and XmlSerializer writes no attribute for a null string.
        /// </summary>
        public ComponentType(string type, string Left, string Top, string Width, string Height)
        {
            this.type = type;
            this.Left = Left;
            this.Top = Top;
            this.Width = Width;
            this.Height = Height;
        }
 
    }
}
