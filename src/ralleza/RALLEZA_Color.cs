/*
 * Holds one color entry as three strings and converts it to and from a "Color" XML element, with
 * Format and ID as attributes and Value as the element text. Null fields are left out on write,
 * and a missing attribute leaves its field null on read, so a round trip keeps what was present.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class RALLEZA_Color
    {
        public string Format;
        public string ID;
        public string Value;

        public RALLEZA_Color(string format, string id, string value)
        {
            Format = format;
            ID = id;
            Value = value;
        }

        public RALLEZA_Color(XElement RootElement)
        {
            XAttribute XA;
            XA = RootElement.Attribute("Format");
            if (XA != null)
            {
                Format = XA.Value;
            }

            XA = RootElement.Attribute("ID");
            if (XA != null)
            {
                ID = XA.Value;
            }

            // Takes all text inside the element, including the text of any nested elements.
            Value = RootElement.Value;

        }

        public XElement GetXElement()
        {
            List<object> L = new List<object>();

            if (Format != null)
            {
                XAttribute XA;
                XA = new XAttribute("Format", Format);
                L.Add(XA);
            }
            if (ID != null)
            {
                XAttribute XA;
                XA = new XAttribute("ID", ID);
                L.Add(XA);
            }

            XElement XEl = new XElement("Color", L);
            if (Value != null)
            {
                XEl.Value = Value;
            }
            return XEl;
        }
    }
}
