/*
 * Represents one row of a strip as three size strings plus a list of cell groups. It converts the
 * row to and from a "StripRow" XML element and opens the split dialogs for a cell or for the whole
 * row. The row keeps a reference to the StripRows object that contains it, which SplitRow needs to
 * find its own position. That reference is set only by the constructors that take a parent, and it
 * is not written to XML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace ralleza
{
    [Serializable]
    public class StripRow : ICloneable
    {
        /// <summary>
        /// The "0" defaults survive an XML read that lacks the matching element, and the
        /// five-argument constructor restores them for null arguments.
        /// </summary>
        public string Height = "0";
        public string TopOffset = "0";
        public string BottomOffset = "0";
        /// <summary>
        /// Null after the parameterless constructor; SplitCell and GetFullWidth iterate it
        /// directly, so it must be set before either is called.
        /// </summary>
        public List<StripCells> StripCells_List;

        public StripRows parent_object;
        object ICloneable.Clone() { return this.Clone(); }
        public StripRow Clone() { return LabelDesigner.Helpfunctions.DeepCopy<StripRow>(this); }

        public StripRow()
        {
        }

        public StripRow(string height, string topOffset, string bottomOffset, List<StripCells> stripCells_List, StripRows parent)
        {
            parent_object = parent;
            Height = height;
            TopOffset = topOffset;
            BottomOffset = bottomOffset;
            StripCells_List = stripCells_List;
            if (Height == null)
                Height = "0";
            if (TopOffset == null)
                TopOffset = "0";
            if (BottomOffset == null)
                BottomOffset = "0";
        }

        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
        public StripRow(XElement RootElement, StripRows parent)
        {
            parent_object = parent;
            ReadXElement(RootElement);
        }

        //////////////////////////////////////////////////////////////////////////////////
        private void ReadXElement(XElement RootElement)
        {
            // A fresh list is created on every read, so a row read from XML always has a non-null,
            // possibly empty, cell list.
            StripCells_List = new List<StripCells>();
            IEnumerable<XElement> Elements = RootElement.Elements();
            foreach (XElement XEl in Elements)
            {
                // Names are matched exactly and unknown children are ignored. A repeated Height,
                // TopOffset or BottomOffset keeps its last value, while every StripCells child is
                // added in document order.
                if (XEl.Name.ToString() == "Height")
                {
                    Height = XEl.Value;
                }
                if (XEl.Name.ToString() == "TopOffset")
                {
                    TopOffset = XEl.Value;
                }
                if (XEl.Name.ToString() == "BottomOffset")
                {
                    BottomOffset = XEl.Value;
                }
                if (XEl.Name.ToString() == "StripCells")
                {
                    StripCells_List.Add(new StripCells(XEl));
                }
            }
        }

        /// <summary>
        /// Leaves parent_object null, so SplitRow on such a row returns false without showing a
        /// dialog.
        /// </summary>
        public StripRow(XElement RootElement)
        {
            ReadXElement(RootElement);
        }
        //////////////////////////////////////////////////////////////////////////////////
        public bool SplitCell(StripCell selected_cell)
        {
            // Finds the cell by reference and stops at the first match; cellNo is the cell's index
            // inside its own StripCells group and restarts at 0 for each group.
            foreach (StripCells sc in StripCells_List)
            {
                int cellNo = 0;
                foreach (StripCell c in sc.StripCell_List)
                {
                    if (c == selected_cell)
                    {
                        LabelDesigner.SplitCellWindow spw = new LabelDesigner.SplitCellWindow();
                        spw.SetStripCell(c, this, sc, cellNo);
                        // spw.SplitCell runs only when ShowDialog returns true; a cancelled or
                        // closed dialog makes the method return false.
                        if (spw.ShowDialog() == true)
                        {
                            spw.SplitCell();
                            return true;
                        }
                        return false;
                    }
                    cellNo++;
                }
            }
            return false;
        }
        //////////////////////////////////////////////////////////////////////////////////
        public int GetFullWidth()
        {
            // Sums the widths of every cell in every group; a width that is null or not an integer
            // counts as 0, so "120", "abc" and "30" give 150.
            int fullWidth = 0;
            foreach (StripCells sc in StripCells_List)
            {
                foreach (StripCell sce in sc.StripCell_List)
                {
                    int w = 0;
                    int.TryParse(sce.Width, out w);
                    fullWidth += w;
                }
            }
            return fullWidth;
        }
        //////////////////////////////////////////////////////////////////////////////////
        public bool SplitRow()
        {
            // rowNo is this row's index in the parent's list, found by reference; with no parent,
            // or if the row is not in that list, the method returns false.
            int rowNo = 0;
            if (parent_object != null)
            {
                foreach (StripRow sr in parent_object.StripRow_List)
                {
                    if (sr == this)
                    {
                        LabelDesigner.SplitRowWindow spw = new LabelDesigner.SplitRowWindow();
                        spw.SetStripRow(sr, parent_object, rowNo);
                        if (spw.ShowDialog() == true)
                        {
                            spw.SplitRow();
                            // The dialog's own StripRows replaces the stored parent, so a later
                            // SplitRow searches that list.
                            parent_object = spw.stripRows;
                            return true;
                        }
                        return false;
                    }
                    rowNo++;
                }
            }
            return false;
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
        public XElement GetXElement()
        {
            // Children are written in the fixed order Height, TopOffset, BottomOffset, then each
            // cell group, whatever the input order was.
            XElement XEl = new XElement("StripRow");

            if (Height != null)
            {
                XElement XE_Height = new XElement("Height");
                XE_Height.Value = Height;
                XEl.Add(XE_Height);
            }
            if (TopOffset != null)
            {
                XElement XE_TopOffset = new XElement("TopOffset");
                XE_TopOffset.Value = TopOffset;
                XEl.Add(XE_TopOffset);
            }
            if (BottomOffset != null)
            {
                XElement XE_BottomOffset = new XElement("BottomOffset");
                XE_BottomOffset.Value = BottomOffset;
                XEl.Add(XE_BottomOffset);
            }

            // A null cell list writes no StripCells elements instead of throwing.
            if (StripCells_List != null)
            {
                foreach (StripCells sc in StripCells_List)
                {
                    XEl.Add(sc.GetXElement());
                }
            }
            return XEl;
        }
        //////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////
    }
}
