/*
 * Groups a font list and a color list and converts them to and from a "TextAttributes" XML element
 * that holds a Fonts section and a Colors section. The XML constructor turns each Font and Color
 * entry into a RALLEZA_Font or RALLEZA_Color object, and GetXElement hands each container to its
 * own GetXElement.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class TextAttributes
    {
        public Fonts fonts;
        public Colors colors;

        public TextAttributes(Fonts _fonts, Colors _colors)
        {
            fonts = _fonts;
            colors = _colors;
        }

        public TextAttributes(XElement RootElement)
        {
            // Both containers start empty, so after reading they are never null, even when the XML
            // has no Fonts or Colors section.
            fonts = new Fonts(new List<RALLEZA_Font>());
            colors = new Colors(new List<RALLEZA_Color>());

            IEnumerable<XElement> Elements = RootElement.Elements();

            foreach (XElement XEl in Elements)
            {
                // Every Fonts section is read into the same list, so entries from repeated
                // sections are appended in document order, and children not named Font are
                // skipped. The Colors branch below works the same way.
                if (XEl.Name.ToString() == "Fonts")
                {
                    IEnumerable<XElement> Font_XEl = XEl.Elements();
                    foreach (XElement XEf in Font_XEl)
                    {
                        if (XEf.Name.ToString() == "Font")
                        {
                            fonts.Font_List.Add(new RALLEZA_Font(XEf));
                        }
                    }
                }

                if (XEl.Name.ToString() == "Colors")
                {
                    IEnumerable<XElement> Color_XEl = XEl.Elements();
                    foreach (XElement XEc in Color_XEl)
                    {
                        if (XEc.Name.ToString() == "Color")
                        {
                            colors.Color_List.Add(new RALLEZA_Color(XEc));
                        }
                    }
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
        public XElement GetXElement()
        {
            XElement XEl = new XElement("TextAttributes");

            // A null container, which only the two-argument constructor can produce, is left out
            // of the output.
            if (fonts != null)
            {
                XEl.Add(fonts.GetXElement());
            }
            if (colors != null)
            {
                XEl.Add(colors.GetXElement());
            }
            return XEl;
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
    }
}
