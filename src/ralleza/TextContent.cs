/*
 * Holds a text string with references to a font and a color, and converts it to and from a
 * "TextContent" XML element with String, Font and Color children. The font and the color are
 * stored as TextContent_Font and TextContent_Color objects that carry only an ID reference.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class TextContent
    {
        public string String;
        public TextContent_Font Font;
        public TextContent_Color Color;

        public TextContent(string _string, TextContent_Font _font, TextContent_Color _color)
        {
            String = _string;
            Font = _font;
            Color = _color;
        }

        public TextContent(XElement RootElement)
        {
            IEnumerable<XElement> Elements = RootElement.Elements();
            // A repeated child overwrites the earlier one, and a missing child leaves its field
            // null.
            foreach (XElement XEl in Elements)
            {
                if (XEl.Name.ToString() == "String")
                {
                    String = XEl.Value;
                }
                if (XEl.Name.ToString() == "Font")
                {
                    Font = new TextContent_Font(XEl);
                }
                if (XEl.Name.ToString()=="Color")
                {
                    Color = new TextContent_Color(XEl);
                }
            }
            
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
        public XElement GetXElement()
        {
            XElement XEl = new XElement("TextContent");

            // Children are written in the order String, Font, Color.
            if (String != null)
            {
                XElement XE_String = new XElement("String");
                XE_String.Value = String;
                XEl.Add(XE_String);
            }
            // Font.GetXElement returns null when RefersToID is null, and XElement.Add ignores
            // null, so such a font writes nothing; the same holds for Color.
            if (Font != null)
            {
                XEl.Add(Font.GetXElement());
            }
            if (Color != null)
            {
                XEl.Add(Color.GetXElement());
            }
 
            return XEl;
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////

    }
}
