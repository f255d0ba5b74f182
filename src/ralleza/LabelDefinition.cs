/*
 * Together with LabelDefinition, this is part of the label file model and its XML form.
 * BitmapContent and Bits read and write a BitmapContent element holding one Bits element with
 * Format and Encoding attributes. In memory the picture is an image byte array, which is converted
 * to and from a DIB string only at the XML boundary. Colors writes its list under a Colors
 * element. LabelDefinition holds a template's dimensions in millimetres and turns them into a
 * StripBlock of empty text cells with micrometre string sizes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;


namespace ralleza
{
    [Serializable]
    public class BitmapContent
    {
        public Bits bits;

        public BitmapContent(Bits _bits)
        {
            bits = _bits;
        }

        public BitmapContent(XElement RootElement)
        {
            // Scans only direct children. If several are named Bits, the last one wins; with none,
            // bits stays null. Name.ToString() includes any namespace, so only an unqualified Bits
            // matches.
            IEnumerable<XElement> ieBitmapContent = RootElement.Elements();

            foreach (XElement element in ieBitmapContent)
            {
                if (element.Name.ToString() == "Bits")
                {
                    bits = new Bits(element);
                }
            }
        }

        public XElement GetXElement()
        {
            XElement xeBitmapContent = new XElement("BitmapContent");

            // A null bits yields an empty BitmapContent element.
            if (bits != null)
            {
                xeBitmapContent.Add(bits.GetXElement());
            }
            return xeBitmapContent;
        }
    }

    [Serializable]
    public class Bits
    {
        public string Format;
        public string Encoding;
        public Byte[] bitmapByteArray;

        public Bits()
        {
            // The same defaults that GetXElement writes when a field is null.
            Format = "WindowsDIB";
            Encoding = "Hex";
        }

        public Bits(System.Drawing.Image image)
        {
            bitmapByteArray = LabelDesigner.Helpfunctions.imageToByteArray(image);
            Format = "WindowsDIB";
            Encoding = "Hex";
        }

        public Bits(XElement RootElement)
        {
            // Parameter
            XAttribute F_FormatXAttribute = RootElement.Attribute("Format");
            if (F_FormatXAttribute != null)
            {
                this.Format = F_FormatXAttribute.Value;
            }

            XAttribute F_EncodingXAttribute = RootElement.Attribute("Encoding");
            if (F_EncodingXAttribute != null)
            {
                this.Encoding = F_EncodingXAttribute.Value;
            }

            if (RootElement.Value != null)
            {
                // The element text is the DIB string. It is turned into a bitmap, stored as image
                // bytes, and the bitmap is disposed.
                using (System.Drawing.Bitmap TempBitmap = LabelDesigner.Helpfunctions.CreateBitmapFromDib(RootElement.Value))
                {
                    this.bitmapByteArray = LabelDesigner.Helpfunctions.imageToByteArray(TempBitmap);
                }
            }
        }

        public XElement GetXElement()
        {
            List<object> AttributeList = new List<object>();
            // Null fields fall back to WindowsDIB and Hex, so the element always carries both
            // attributes.
            if (Format != null)
            {
                AttributeList.Add(new XAttribute("Format", Format));
            }
            else
            {
                AttributeList.Add(new XAttribute("Format", "WindowsDIB"));
            }

            if (Encoding != null)
            {
                AttributeList.Add(new XAttribute("Encoding", Encoding));
            }
            else
            {
                AttributeList.Add(new XAttribute("Encoding", "Hex"));
            }

            XElement xeBits = new XElement("Bits", AttributeList);

            if (bitmapByteArray != null)
            {
                // The bytes become an image only long enough to be written out as the element's
                // DIB text.
                using (System.Drawing.Image image = LabelDesigner.Helpfunctions.byteArrayToImage(bitmapByteArray))
                {
                    xeBits.Value = LabelDesigner.DIBitmap.ConvertBitmapToDIBString((System.Drawing.Bitmap)image);
                }
            }
            return xeBits;
        }
    }


    [Serializable]
    
    public class Colors
    {
        public List<RALLEZA_Color> Color_List;

        public Colors(List<RALLEZA_Color> color_List)
        {
            Color_List = color_List;
        }

        public XElement GetXElement()
        {
            XElement xeColors = new XElement("Colors");

            // Writes one child per color, in list order.
            foreach (RALLEZA_Color ralleza_Color in Color_List)
            {
                xeColors.Add(ralleza_Color.GetXElement());
            }

            return xeColors;

        }
    }
}

namespace LabelDesigner
{
    using ralleza;

    /// <summary>
    /// A label template: its name, picture and .ralleza file, or, for the custom label and the
    /// dimension fields, the label's dimensions in millimetres.
    /// </summary>
    public class LabelDefinition
    {
        public string Name;
        public string Image;
        public string FilePath;
        public bool CustomLabel;
        public float LabelWidth;
        public float LabelHeight;
        public int RowCount;
        public int LabelCount;
        public float DistanceTop;
        public float DistanceBottom;
        public float DistanceLeft;
        public float DistanceBetween;
        public float DistanceRight;
        public float TopDistanceFirstRow;
        public float BottomDistanceLastRow;
        /// <summary>
        /// Kept apart from BottomDistanceLastRow. The last row's bottom distance is the sum of the
        /// two.
        /// </summary>
        private float distanceBottomLastRow;

        public LabelDefinition(float labelWidth, float labelHeight, int rowCount, int labelCount, float distanceTop, float distanceBottom, float distanceBottomLastRow, float distanceLeft, float distanceBetween, float distanceRight, float topDistanceFirstRow, float bottomDistanceLastRow, string name, string filePath, bool customLabel)
        {
            LabelWidth = labelWidth;
            LabelHeight = labelHeight;
            RowCount = rowCount;
            LabelCount = labelCount;
            DistanceTop = distanceTop;
            DistanceBottom = distanceBottom;
            this.distanceBottomLastRow = distanceBottomLastRow;
            DistanceLeft = distanceLeft;
            DistanceBetween = distanceBetween;
            DistanceRight = distanceRight;
            TopDistanceFirstRow = topDistanceFirstRow;
            BottomDistanceLastRow = bottomDistanceLastRow;
            Name = name;
            FilePath = filePath;
            CustomLabel = customLabel;
        }

        /// <summary>
        /// Builds RowCount rows of LabelCount empty text cells, all sizes in micrometres: the left
        /// distance before the first cell, the distance between before each further cell, the right
        /// distance after the last; the top and bottom distances around each row, the first row's and
        /// the last row's extra distances added on top of them.
        /// </summary>
        public StripBlock LabelDefinitionToStripBlock()
        {
            StripRows stripRows = new StripRows(new List<StripRow>());
            // A RowCount of 0 or less gives an empty block, and a LabelCount of 0 gives rows
            // without cells.
            for (int row = 0; row < RowCount; row++)
            {
                List<StripCell> cells = new List<StripCell>();
                for (int cell = 0; cell < LabelCount; cell++)
                {
                    // For example, three 30 mm labels with left 5, between 2 and right 5 give
                    // cells of width 30000 with left offsets 5000, 2000 and 2000, and right offset
                    // 5000 only on the last. A single label per row gets both the left and the
                    // right distance.
                    cells.Add(new StripCell(
                        ToSizeValue(LabelWidth),
                        ToSizeValue(cell == 0 ? DistanceLeft : DistanceBetween),
                        ToSizeValue(cell == LabelCount - 1 ? DistanceRight : 0),
                        new Content("Text", "Middle", "Center", "0", "False", "0", null, new TextContent("", new TextContent_Font("0"), new TextContent_Color("0")))));
                }
                // Row 0's top is DistanceTop + TopDistanceFirstRow. The last row's bottom is
                // distanceBottomLastRow + BottomDistanceLastRow, without DistanceBottom. A single
                // row gets both extras, so top 2 and first-row extra 3 give "5000".
                stripRows.StripRow_List.Add(new StripRow(
                    ToSizeValue(LabelHeight),
                    ToSizeValue(row == 0 ? DistanceTop + TopDistanceFirstRow : DistanceTop),
                    ToSizeValue(row == RowCount - 1 ? distanceBottomLastRow + BottomDistanceLastRow : DistanceBottom),
                    new List<StripCells> { new StripCells(cells) },
                    stripRows));
            }
            return new StripBlock(stripRows);
        }

        private static string ToSizeValue(float millimetres)
        {
            // Millimetres become a whole number of micrometres, rounded to nearest. For example,
            // 25.4 gives "25400".
            return ((int)Math.Round(millimetres * 1000)).ToString();
        }
    }
}
