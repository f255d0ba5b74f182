/*
 * Holds the ordered list of rows of a strip and converts it to and from a "StripRows" XML element.
 * Its StripRow children are read and written in list order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class StripRows
    {
        public List<StripRow> StripRow_List;

        //////////////////////////////////////////////////////////////////////////////////
        public StripRows(List<StripRow> stripRow_List)
        {
            // The list is stored as given, and its rows' parent_object is not set here.
            StripRow_List = stripRow_List;
        }

        //////////////////////////////////////////////////////////////////////////////////
        public StripRows(XElement RootElement)
        {
            StripRow_List = new List<StripRow>();
            IEnumerable<XElement> Elements = RootElement.Elements();

            foreach (XElement XEl in Elements)
            {
                if (XEl.Name.ToString() == "StripRow")
                {
                    // Passing this gives each row read from XML its parent, which SplitRow needs;
                    // children with other names are ignored.
                    StripRow_List.Add(new StripRow(XEl, this));
                }
            }
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
        public XElement GetXElement()
        {
            XElement XEl = new XElement("StripRows");
            // A null list writes an empty StripRows element.
            if (StripRow_List != null)
            {
                foreach (StripRow sr in StripRow_List)
                {
                    XEl.Add(sr.GetXElement());
                }
            }
            return XEl;
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
    }
}
