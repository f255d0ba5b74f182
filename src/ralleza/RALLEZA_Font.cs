/*
 * Holds the settings of one font as plain strings and converts them to and from a "Font" XML
 * element. ID is an attribute, and every other setting is a child element of the same name. No
 * value is parsed or checked, so text round-trips unchanged. A null field is not written, and an
 * absent child leaves its field null when read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class RALLEZA_Font
    {
        /// <summary>
        /// Every field is kept as raw text, exactly as found in the XML or passed in; nothing here
        /// converts numbers or flags.
        /// </summary>
        public string ID;
        public string FaceName;
        public string Height;
        public string Width;
        public string Italic;
        public string Bold;
        public string Underline;
        public string StrikeOut;
        public string PitchAndFamily;
        public string OutPrecision;
        public string ClipPrecision;
        public string Quality;
        public string Plotter;

        /// <summary>
        /// The argument order matches the field order above; any argument may be null, and
        /// GetXElement then skips that field.
        /// </summary>
        public RALLEZA_Font(string id, string faceName, string height, string width, string italic, string bold, string underline, string strikeOut, string pitchAndFamily, string outPrecision, string clipPrecision, string quality, string plotter)
        {
            ID = id;
            FaceName = faceName;
            Height = height;
            Width = width;
            Italic = italic;
            Bold = bold;
            Underline = underline;
            StrikeOut = strikeOut;
            PitchAndFamily = pitchAndFamily;
            OutPrecision = outPrecision;
            ClipPrecision = clipPrecision;
            Quality = quality;
            Plotter = plotter;
        }
        /// <summary>
        /// Reads only direct children and matches names exactly, so a child in an XML namespace or
        /// with different letter case is ignored, as are unknown children.
        /// </summary>
        public RALLEZA_Font(XElement RootElement)
        {
            // The ID attribute is read independently of the children, so its position in the XML
            // does not matter.
            IEnumerable<XElement> Elements = RootElement.Elements();
            XAttribute XA;
            XA = RootElement.Attribute("ID");
            if (XA != null)
            {
                ID = XA.Value;
            }

            // If the same child name appears twice, the later value overwrites the earlier one.
            foreach (XElement XEl in Elements)
            {
                if (XEl.Name.ToString() == "FaceName")
                {
                    // Value returns the concatenated text of the child, so any nested markup is
                    // flattened to its text.
                    FaceName = XEl.Value;
                }
                if (XEl.Name.ToString() == "Height")
                {
                    Height = XEl.Value;
                }
                if (XEl.Name.ToString() == "Width")
                {
                    Width = XEl.Value;
                }
                if (XEl.Name.ToString() == "Italic")
                {
                    Italic = XEl.Value;
                }
                if (XEl.Name.ToString() == "Bold")
                {
                    Bold = XEl.Value;
                }
                if (XEl.Name.ToString() == "Underline")
                {
                    Underline = XEl.Value;
                }
                if (XEl.Name.ToString() == "StrikeOut")
                {
                    StrikeOut = XEl.Value;
                }
                if (XEl.Name.ToString() == "PitchAndFamily")
                {
                    PitchAndFamily = XEl.Value;
                }
                if (XEl.Name.ToString() == "OutPrecision")
                {
                    OutPrecision = XEl.Value;
                }
                if (XEl.Name.ToString() == "ClipPrecision")
                {
                    ClipPrecision = XEl.Value;
                }
                if (XEl.Name.ToString() == "Quality")
                {
                    Quality = XEl.Value;
                }
                if (XEl.Name.ToString() == "Plotter")
                {
                    Plotter = XEl.Value;
                }
            }
        }
        /// <summary>
        /// Builds the ID attribute first so it can be passed to the XElement constructor. It then
        /// appends the children in a fixed order (FaceName, Height, Width, Italic, Bold, Underline,
        /// StrikeOut, PitchAndFamily, OutPrecision, ClipPrecision, Quality, Plotter), whatever
        /// order they were read in.
        /// </summary>
        public XElement GetXElement()
        {
            List<object> L = new List<object>();
            if (ID != null)
            {
                XAttribute X = new XAttribute("ID", ID);
                L.Add(X);
            }

            XElement XEl = new XElement("Font", L);

            if (FaceName != null)
            {
                XElement XE_FaceName = new XElement("FaceName");
                // Setting Value stores the text as a text node that is escaped on output, so
                // characters such as < or & survive the round trip.
                XE_FaceName.Value = FaceName;
                XEl.Add(XE_FaceName);
            }
            if (Height != null)
            {
                XElement XE_Height = new XElement("Height");
                XE_Height.Value = Height;
                XEl.Add(XE_Height);
            }
            if (Width != null)
            {
                XElement XE_Width = new XElement("Width");
                XE_Width.Value = Width;
                XEl.Add(XE_Width);
            }
            if (Italic != null)
            {
                XElement XE_Italic = new XElement("Italic");
                XE_Italic.Value = Italic;
                XEl.Add(XE_Italic);
            }
            if (Bold != null)
            {
                XElement XE_Bold = new XElement("Bold");
                XE_Bold.Value = Bold;
                XEl.Add(XE_Bold);
            }
            if (Underline != null)
            {
                XElement XE_Underline = new XElement("Underline");
                XE_Underline.Value = Underline;
                XEl.Add(XE_Underline);
            }
            if (StrikeOut != null)
            {
                XElement XE_StrikeOut = new XElement("StrikeOut");
                XE_StrikeOut.Value = StrikeOut;
                XEl.Add(XE_StrikeOut);
            }
            if (PitchAndFamily != null)
            {
                XElement XE_PitchAndFamily = new XElement("PitchAndFamily");
                XE_PitchAndFamily.Value = PitchAndFamily;
                XEl.Add(XE_PitchAndFamily);
            }
            if (OutPrecision != null)
            {
                XElement XE_OutPrecision = new XElement("OutPrecision");
                XE_OutPrecision.Value = OutPrecision;
                XEl.Add(XE_OutPrecision);
            }
            if (ClipPrecision != null)
            {
                XElement XE_ClipPrecision = new XElement("ClipPrecision");
                XE_ClipPrecision.Value = ClipPrecision;
                XEl.Add(XE_ClipPrecision);
            }
            if (Quality != null)
            {
                XElement XE_Quality = new XElement("Quality");
                XE_Quality.Value = Quality;
                XEl.Add(XE_Quality);
            }
            if (Plotter != null)
            {
                XElement XE_Plotter = new XElement("Plotter");
                XE_Plotter.Value = Plotter;
                XEl.Add(XE_Plotter);
            }
            return XEl;
        }
    }
}
