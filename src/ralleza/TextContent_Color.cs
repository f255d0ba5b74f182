/*
 * Holds the ID that a text's color refers to and converts it to and from a "Color" element that
 * carries the ID in a RefersToID attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class TextContent_Color{
        public string RefersToID;

        public TextContent_Color(string refersToID){
            RefersToID = refersToID;
        }

        public TextContent_Color(XElement RootElement){
            XAttribute XA = RootElement.Attribute("RefersToID");
            if (XA != null)
            {
                RefersToID = XA.Value;
            }
        }

        public XElement GetXElement()
        {
            // Without an ID no element is built and null is returned, so every caller must handle
            // a null result.
            if (RefersToID != null)
            {
                List<object> L = new List<object>();

                XAttribute XA;
                XA = new XAttribute("RefersToID", RefersToID);
                L.Add(XA);

                return new XElement("Color", L);
            }
            else
                return null;
        }
    }
}
