/*
 * Models a label strip document as a tree of plain objects that read themselves from XML and write
 * themselves back, and draws that tree into a WPF grid for editing. Each XML constructor walks the
 * direct child elements of its node and hands nested nodes to the matching child type. Each
 * GetXElement rebuilds the node in a fixed order and skips null fields. LabelStrip is the root:
 * ShowLabelStrip measures all blocks and builds a WrapPanel with one CellView per StripCell. After
 * that the zoom methods rescale the panel through Update, which needs ShowLabelStrip to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using LabelDesigner;

namespace ralleza
{
    /// <summary>
    /// Describes what one strip cell shows: layout settings kept as raw strings, plus optional
    /// bitmap and text payloads. Both payloads may be set at once; the drawing code applies the
    /// text first and then lets a bitmap clear it.
    /// </summary>
    [Serializable()]
    public class Content
    {

        /// <summary>
        /// Every setting stays a string exactly as read from XML, and numeric ones such as
        /// Orientation are parsed only where they are used. Null means the element was absent, and
        /// it is then left out on write.
        /// </summary>
        public string Type;
        public string VerticalAlign;
        public string HorizontalAlign;
        public string Margin;
        public string Proportional;
        public string Orientation;

        public BitmapContent Bitmap_Content;
        public TextContent Text_Content;


        /// <summary>
        /// Stores the arguments unchanged; nulls are allowed and only cause the matching element to
        /// be skipped by GetXElement.
        /// </summary>
        public Content(string type, string verticalAlign, string horizontalAlign, string margin, string proportional, string orientation, BitmapContent _bitmapContent, TextContent _textContent)
        {
            this.Type = type;
            this.VerticalAlign = verticalAlign;
            this.HorizontalAlign = horizontalAlign;
            this.Margin = margin;
            this.Proportional = proportional;
            this.Orientation = orientation;
            Bitmap_Content = _bitmapContent;
            Text_Content = _textContent;
        }

        /// <summary>
        /// Reads the direct children of a Content node by name. Unknown elements are ignored,
        /// absent ones leave the field null, and when a name repeats the last occurrence wins.
        /// Names are compared through XName.ToString, which puts any namespace in braces, so only
        /// elements without a namespace match.
        /// </summary>
        public Content(XElement RootElement)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "Type")
                {
                    Type = element.Value;
                }
                if (element.Name.ToString() == "VerticalAlign")
                {
                    VerticalAlign = element.Value;
                }
                if (element.Name.ToString() == "HorizontalAlign")
                {
                    HorizontalAlign = element.Value;
                }
                if (element.Name.ToString() == "Margin")
                {
                    Margin = element.Value;
                }
                if (element.Name.ToString() == "Proportional")
                {
                    Proportional = element.Value;
                }
                if (element.Name.ToString() == "Orientation")
                {
                    Orientation = element.Value;
                }
                // Nested payloads are delegated to their own XML constructors.
                if (element.Name.ToString() == "BitmapContent")
                {
                    Bitmap_Content = new BitmapContent(element);
                }
                if (element.Name.ToString() == "TextContent")
                {
                    Text_Content = new TextContent(element);
                }
            }
        }

        /// <summary>
        /// Writes the six string settings first, then BitmapContent, then TextContent. Null strings
        /// are omitted rather than written as empty elements.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("Content");

            if (Type != null)
            {
                XElement MyFieldName = new XElement("Type");
                MyFieldName.Value = Type;
                MyElement.Add(MyFieldName);
            }
            if (VerticalAlign != null)
            {
                XElement MyFieldName = new XElement("VerticalAlign");
                MyFieldName.Value = VerticalAlign;
                MyElement.Add(MyFieldName);
            }
            if (HorizontalAlign != null)
            {
                XElement MyFieldName = new XElement("HorizontalAlign");
                MyFieldName.Value = HorizontalAlign;
                MyElement.Add(MyFieldName);
            }
            if (Margin != null)
            {
                XElement MyFieldName = new XElement("Margin");
                MyFieldName.Value = Margin;
                MyElement.Add(MyFieldName);
            }
            if (Proportional != null)
            {
                XElement MyFieldName = new XElement("Proportional");
                MyFieldName.Value = Proportional;
                MyElement.Add(MyFieldName);
            }
            if (Orientation != null)
            {
                XElement MyFieldName = new XElement("Orientation");
                MyFieldName.Value = Orientation;
                MyElement.Add(MyFieldName);
            }
            // With no bitmap and no text, an empty TextContent with font and colour references of
            // "0" is created and kept in Text_Content. Calling this method therefore changes the
            // object, and every such Content is written with a TextContent element. When a bitmap
            // is present, TextContent is written only if it already exists.
            if (Bitmap_Content != null)
            {
                MyElement.Add(Bitmap_Content.GetXElement());
            }
            else
            {
                if (Text_Content == null)
                    Text_Content = new TextContent("", new TextContent_Font("0"), new TextContent_Color("0"));
            }
            if (Text_Content != null)
            {
                MyElement.Add(Text_Content.GetXElement());
            }
            return MyElement;

        }
    }

    /// <summary>
    /// Holds the strip's device settings as strings plus the DevMode and DevNames payloads, read by
    /// name and written only when not null, in the same way as Content.
    /// </summary>
    [Serializable()]
    public class Device
    {

        public string Type;
        public string DrawBorder;
        public string DrawBorderV;

        public string DrawContent;
        public string EmulateTrueType;
        public string DeviceID;

        public DevMode Dev_Mode;
        public DevNames Dev_Names;

        public Device(string type, string drawBorder, string drawBorderV, string drawContent, string emulateTrueType, string deviceID, DevMode dev_Mode, DevNames dev_Names)
        {
            Type = type;
            DrawBorder = drawBorder;
            DrawBorderV = drawBorderV;
            DrawContent = drawContent;
            EmulateTrueType = emulateTrueType;
            DeviceID = deviceID;
            Dev_Mode = dev_Mode;
            Dev_Names = dev_Names;
        }

        /// <summary>
        /// Uses the same child-by-name parsing as Content: unmatched elements are ignored, repeated
        /// ones overwrite earlier values and absent ones stay null.
        /// </summary>
        public Device(XElement RootElement)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "Type")
                {
                    Type = element.Value;
                }
                if (element.Name.ToString() == "DrawBorder")
                {
                    DrawBorder = element.Value;
                }
                if (element.Name.ToString() == "DrawBorderV")
                {
                    DrawBorderV = element.Value;
                }
                if (element.Name.ToString() == "DrawContent")
                {
                    DrawContent = element.Value;
                }
                if (element.Name.ToString() == "EmulateTrueType")
                {
                    EmulateTrueType = element.Value;
                }
                if (element.Name.ToString() == "DeviceID")
                {
                    DeviceID = element.Value;
                }
                if (element.Name.ToString() == "DevMode")
                {
                    Dev_Mode = new DevMode(element);
                }
                if (element.Name.ToString() == "DevNames")
                {
                    Dev_Names = new DevNames(element);
                }
            }
        }

        /// <summary>
        /// Element order is Type, DrawBorder, DrawBorderV, DrawContent, EmulateTrueType, DeviceID,
        /// DevMode, DevNames; null members are skipped.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("Device");

            if (Type != null)
            {
                XElement MyFieldName = new XElement("Type");
                MyFieldName.Value = Type;
                MyElement.Add(MyFieldName);
            }
            if (DrawBorder != null)
            {
                XElement MyFieldName = new XElement("DrawBorder");
                MyFieldName.Value = DrawBorder;
                MyElement.Add(MyFieldName);
            }
            if (DrawBorderV != null)
            {
                XElement MyFieldName = new XElement("DrawBorderV");
                MyFieldName.Value = DrawBorderV;
                MyElement.Add(MyFieldName);
            }
            if (DrawContent != null)
            {
                XElement MyFieldName = new XElement("DrawContent");
                MyFieldName.Value = DrawContent;
                MyElement.Add(MyFieldName);
            }
            if (EmulateTrueType != null)
            {
                XElement MyFieldName = new XElement("EmulateTrueType");
                MyFieldName.Value = EmulateTrueType;
                MyElement.Add(MyFieldName);
            }
            if (DeviceID != null)
            {
                XElement MyFieldName = new XElement("DeviceID");
                MyFieldName.Value = DeviceID;
                MyElement.Add(MyFieldName);
            }
            if (Dev_Mode != null)
            {
                MyElement.Add(Dev_Mode.GetXElement());
            }
            if (Dev_Names != null)
            {
                MyElement.Add(Dev_Names.GetXElement());
            }
            return MyElement;

        }
    }

    /// <summary>
    /// Keeps the DevMode payload as the element's text together with the name of its encoding,
    /// which travels in the Encoding attribute; the text itself is not interpreted here.
    /// </summary>
    [Serializable()]
    public class DevMode
    {
        public string Encoding;
        public string Value;
        public DevMode(string encoding, string value)
        {
            Encoding = encoding;
            Value = value;
        }
        
        /// <summary>
        /// Encoding stays null when the attribute is missing. Value takes the element's Value,
        /// which is the joined text of all descendants, so for a text-only node it is the payload
        /// string.
        /// </summary>
        public DevMode(XElement RootElement)
        {
            XAttribute att = RootElement.Attribute("Encoding");

            if (att != null)
            {
                Encoding = att.Value;
            }
            Value = RootElement.Value;
        }

        /// <summary>
        /// A missing Encoding is written as "Hex", so a DevMode read without the attribute gains
        /// one on the next write. A null Value yields an empty element that carries only the
        /// attribute.
        /// </summary>
        public XElement GetXElement()
        {
            List<Object> attributeList = new List<object>();
            if (Encoding != null)
            {
                attributeList.Add(new XAttribute("Encoding", Encoding));
            }
            else
            {
                attributeList.Add(new XAttribute("Encoding", "Hex"));

            }

            XElement MyElement = new XElement("DevMode", attributeList);

            if (Value != null)
            {
                MyElement.Value = Value;
            }
            return MyElement;
        }
    }

    /// <summary>
    /// Mirrors DevMode for the DevNames payload, with the same attribute handling and the same
    /// "Hex" default on write; only the element name differs.
    /// </summary>
    [Serializable()]
    public class DevNames
    {
        public string Encoding;
        public string Value;
        public DevNames(string encoding, string value)
        {
            Encoding = encoding;
            Value = value;
        }
        public DevNames(XElement RootElement)
        {
            XAttribute att = RootElement.Attribute("Encoding");

            if (att != null)
            {
                Encoding = att.Value;
            }
            Value = RootElement.Value;
        }

        /// <summary>
        /// Matches DevMode.GetXElement except for the element name, so a change to one normally
        /// belongs in the other too.
        /// </summary>
        public XElement GetXElement()
        {
            List<Object> attributeList = new List<object>();
            if (Encoding != null)
            {
                attributeList.Add(new XAttribute("Encoding", Encoding));
            }
            else
            {
                attributeList.Add(new XAttribute("Encoding", "Hex"));

            }

            XElement MyElement = new XElement("DevNames", attributeList);

            if (Value != null)
            {
                MyElement.Value = Value;
            }
            return MyElement;
        }
    }


    /// <summary>
    /// Wraps a list of RALLEZA_Font entries and writes them under a Fonts element in list order.
    /// </summary>
    [Serializable()]
    public class Fonts
    {
        public List<RALLEZA_Font> Font_List;
        public Fonts(List<RALLEZA_Font> font_List)
        {
            Font_List = font_List;
        }

        /// <summary>
        /// Font_List must be non-null here because it is enumerated without a check; an empty list
        /// gives an empty Fonts element.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("Fonts");


            foreach (RALLEZA_Font font in Font_List)
            {
                MyElement.Add(font.GetXElement());
            }
            return MyElement;

        }
    }

    /// <summary>
    /// Root of the document model and also its on-screen renderer. The four data members mirror the
    /// four child elements of the LabelStrip node. The remaining fields hold the WPF objects and
    /// zoom state that ShowLabelStrip creates.
    /// </summary>
    [Serializable()]
    public class LabelStrip : ICloneable
    {
        public MetaInfo Meta_Info;
        public StripBlocks Strip_Blocks;
        public TextAttributes Text_Attributes;
        public Device Device_Info;

        /// <summary>
        /// Passed on to every CellView that DrawStripBlocks creates.
        /// </summary>
        public LabelDesigner.LabelStripView parent_view;

        /// <summary>
        /// The explicit interface member only forwards to the typed Clone, so both routes produce
        /// the same copy through Helpfunctions.DeepCopy.
        /// </summary>
        object ICloneable.Clone() //Clone-Methode von ICloneable.
        {
            return Clone();
        }
        public LabelStrip Clone()
        {
            return Helpfunctions.DeepCopy(this);
        }


        /// <summary>
        /// Size that GetFontSize returns when Text_Attributes is null or no font has the requested
        /// ID; it is returned without going through the size table.
        /// </summary>
        private int iDefaultFontSize = 12;
        Grid gridDesktop;
        private Size defaultSize;

        /// <summary>
        /// Scale that Update applies to the unzoomed panel size, where 1 means the size computed
        /// from the strip blocks; zoomIn and zoomOut move it in steps of 0.2.
        /// </summary>
        public float zoomFactor = 1;

        /// <summary>
        /// Unzoomed panel size from GetMaxBlockSize, recorded in ShowLabelStrip. Update always
        /// scales from these values rather than from the current size, so zoom steps never
        /// compound.
        /// </summary>
        public double gridDesktopOriginalWidth;
        public double gridDesktopOriginalHeight;
       
        /// <summary>
        /// Created by ShowLabelStrip. Update and DrawStripBlocks dereference it, so both require
        /// ShowLabelStrip to have run with a non-null grid.
        /// </summary>
        private WrapPanel blockPanel;
        /// <summary>
        /// Both lists are rebuilt by DrawStripBlocks in the same traversal order, so allCells[i] is
        /// the model cell shown by views[i].
        /// </summary>
        public List<StripCell> allCells = new List<StripCell>();
        public List<CellView> views = new List<CellView>();


        /// <summary>
        /// Takes the four model parts as given; no WPF objects exist until ShowLabelStrip is
        /// called.
        /// </summary>
        public LabelStrip(MetaInfo meta_Info, StripBlocks strip_Blocks, TextAttributes text_Attributes, Device device_Info)
        {
            Meta_Info = meta_Info;
            Strip_Blocks = strip_Blocks;
            Text_Attributes = text_Attributes;
            Device_Info = device_Info;

        }


        /// <summary>
        /// Builds the model from a LabelStrip node and passes the MetaInfo, StripBlocks,
        /// TextAttributes and Device children to their own constructors. Missing parts stay null,
        /// and a later element of the same name replaces an earlier one.
        /// </summary>
        public LabelStrip(XElement RootElement)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "MetaInfo")
                {
                    Meta_Info = new MetaInfo(element);
                }
                if (element.Name.ToString() == "StripBlocks")
                {
                    Strip_Blocks = new StripBlocks(element);
                }
                if (element.Name.ToString() == "TextAttributes")
                {
                    Text_Attributes = new TextAttributes(element);
                }
                if (element.Name.ToString() == "Device")
                {
                    Device_Info = new Device(element);
                }
            }
        }

        /// <summary>
        /// Finds the font whose ID equals RefersToID and converts its coded Height through
        /// RALLEZA_Font_Size_List.GetRealFontSize; the first match wins. A Height that is missing,
        /// unparsable or zero is replaced by the coded fallback 3440 before conversion. For
        /// example, Height "abc" makes TryParse yield 0, which becomes 3440.
        /// </summary>
        public int GetFontSize(string RefersToID)
        {
            int iCodedFontSize;
            if (Text_Attributes != null)
            {
                foreach (RALLEZA_Font font in Text_Attributes.fonts.Font_List)
                {
                    if (font.ID == RefersToID)
                    {
                        iCodedFontSize = 3440;
                        int.TryParse(font.Height, out iCodedFontSize);
                        if (iCodedFontSize == 0)
                        {
                            iCodedFontSize = 3440;
                        }
                        return RALLEZA_Font_Size_List.GetRealFontSize(iCodedFontSize);
                    }

                }
            }
            return iDefaultFontSize;
        }

        /// <summary>
        /// Calls Unselect on every CellView built by the last DrawStripBlocks run; views from
        /// earlier drawings were dropped when the list was cleared.
        /// </summary>
        public void UnselectAllCells()
        {
            foreach (CellView view in this.views)
            {
                view.Unselect();
            }
        }

        /// <summary>
        /// Measures the unzoomed panel size. Height is the sum, over every row of every block, of
        /// Height + TopOffset + BottomOffset. Width is the largest sum, over each StripCells group,
        /// of its cells' Width + LeftOffset + RightOffset. Example: a group with cells 100 and 200
        /// wide and offsets of 5 on each side gives 110 + 210 = 320 units. Null or unparsable
        /// values count as 0. The parameter shadows the field of the same name.
        /// </summary>
        private Size GetMaxBlockSize(StripBlocks Strip_Blocks)
        {
            Size maxBlockSize = new Size();
            maxBlockSize.Width = 0;
            maxBlockSize.Height = 0;

            int iMaxWidth = 0;
            int iHeight = 0;

            if (Strip_Blocks != null)
            {
                int rowHeight;
                int topRowOffset;
                int lowerRowOffset;
                int sumWidth;
                int cellWidth;
                int leftCellOffset; 
                int rightCellOffset;

                foreach (StripBlock stripBlock in Strip_Blocks.Strip_Blocks)
                {
                    foreach (StripRow stripRow in stripBlock.StripRows.StripRow_List)
                    {
                        // Reset before each row because TryParse is skipped for null fields, which
                        // would otherwise leave the previous row's values in place.
                        rowHeight = 0; topRowOffset = 0; lowerRowOffset = 0;
                        if (stripRow.Height != null)
                        {
                            int.TryParse(stripRow.Height, out rowHeight);
                        }
                        if (stripRow.TopOffset != null)
                        {
                            int.TryParse(stripRow.TopOffset, out topRowOffset);
                        }
                        if (stripRow.BottomOffset != null)
                        {
                            int.TryParse(stripRow.BottomOffset, out lowerRowOffset);
                        }
                        iHeight = iHeight + rowHeight + topRowOffset + lowerRowOffset;

                        foreach (StripCells stripCells in stripRow.StripCells_List)
                        {
                            // The width restarts for each StripCells group, so only the widest
                            // group sets the panel width; widths are not summed across rows.
                            sumWidth = 0;
                            foreach (StripCell stripCell in stripCells.StripCell_List)
                            {
                                cellWidth = 0; leftCellOffset = 0; rightCellOffset = 0;
                                if (stripCell.Width != null)
                                {
                                    int.TryParse(stripCell.Width, out cellWidth);
                                }
                                if (stripCell.LeftOffset != null)
                                {
                                    int.TryParse(stripCell.LeftOffset, out leftCellOffset);
                                }
                                if (stripCell.RightOffset != null)
                                {
                                    int.TryParse(stripCell.RightOffset, out rightCellOffset);
                                }

                                sumWidth = sumWidth + cellWidth + leftCellOffset + rightCellOffset;

                            }
                            if (iMaxWidth < sumWidth)
                            {
                                iMaxWidth = sumWidth;
                            }
                        }
                    }
                }
            }
            // The totals are converted to pixels once, after everything is added up, whereas
            // DrawStripBlocks converts each row and cell value separately.
            maxBlockSize.Width = Helpfunctions.SizeValueToPixelValue(iMaxWidth) + 0.01; //+ 0.01: Fehlerkorrektur
            maxBlockSize.Height = Helpfunctions.SizeValueToPixelValue(iHeight) + 0.5;//+ 0.5: Fehlerkorrektur
            return maxBlockSize;
        }

        /// <summary>
        /// Recomputes the panel size from the unzoomed size and zoomFactor, keeps the grid 50
        /// pixels larger in each direction, then passes the factor to each CellView child. Example:
        /// an original 400 by 100 panel at zoomFactor 1.2 becomes 480 by 120 inside a 530 by 170
        /// grid. Only children whose runtime type is exactly CellView are updated, and the panel
        /// margin set in ShowLabelStrip stays as it was.
        /// </summary>
        public void Update()
        {
            blockPanel.Width = gridDesktopOriginalWidth * zoomFactor;
            blockPanel.Height = gridDesktopOriginalHeight * zoomFactor;
            gridDesktop.Width = blockPanel.Width + 50;
            gridDesktop.Height = blockPanel.Height + 50;
            
            foreach (object child in blockPanel.Children)
            {
                Type childType = child.GetType();
                if (childType == typeof(CellView))
                {
                    ((CellView)child).Update(this.zoomFactor);
                }
            }
        }

        /// <summary>
        /// Sets an absolute factor. Values of 10 or more are ignored and leave the current zoom
        /// unchanged. ShowLabelStrip must have run first, since Update touches the panel.
        /// </summary>
        public void zoom(float fZoomValue)
        {

            if (fZoomValue < 10)
            {
                zoomFactor = fZoomValue;
                this.Update();
            }
        }
        /// <summary>
        /// Adds 0.2 while the factor is below 10, so five calls starting from 1 give about 2.0.
        /// Float steps build up small errors instead of landing on exact tenths.
        /// </summary>
        public void zoomIn()
        {

            if (zoomFactor < 10)
            {
                zoomFactor += 0.2f;
                this.Update();
            }
        }

        /// <summary>
        /// Subtracts 0.2 while the factor is above 0.25. Starting from 1, the factor goes to 0.8,
        /// 0.6, 0.4 and then about 0.2, after which further calls do nothing.
        /// </summary>
        public void zoomOut()
        {

            if (zoomFactor > 0.25)
            {
                zoomFactor -= 0.2f;
                this.Update();
            }
        }

        /// <summary>
        /// Entry point for display. It replaces the grid's content with a new grey WrapPanel sized
        /// by GetMaxBlockSize, records that size as the unzoomed size, fills the panel with cell
        /// views, and finally calls Update to apply the current zoomFactor. With a null grid
        /// nothing is built, and Update or the zoom methods must not be called yet.
        /// </summary>
        public void ShowLabelStrip(Grid GridDesktop)
        {
            this.gridDesktop = GridDesktop;
            if (this.gridDesktop != null)
            {
                // Clearing first removes the panel from any earlier call, so calling this again
                // redraws from the model instead of stacking panels.
                this.gridDesktop.Children.Clear();
                Size maxSize = GetMaxBlockSize(this.Strip_Blocks);

                blockPanel = new WrapPanel();

                blockPanel.Background = new SolidColorBrush(Color.FromRgb(239, 239, 239));
                blockPanel.Width = maxSize.Width;
                blockPanel.Height = maxSize.Height;

                this.gridDesktopOriginalWidth = blockPanel.Width;
                this.gridDesktopOriginalHeight = blockPanel.Height;

                gridDesktop.Width = blockPanel.Width + 50;
                gridDesktop.Height = blockPanel.Height + 50;
                gridDesktop.Children.Add(blockPanel);
                this.defaultSize = new Size(gridDesktop.Width, gridDesktop.Height);

                blockPanel.HorizontalAlignment = HorizontalAlignment.Left;
                blockPanel.VerticalAlignment = VerticalAlignment.Top;

                // The grid is 50 pixels larger than the panel in each direction, so both offsets
                // are 25. A 400 by 100 panel therefore sits 25 pixels from the left and top of a
                // 450 by 150 grid.
                int leftOffset = (int)((gridDesktop.Width - blockPanel.Width) / 2);
                int topOffset = (int)((gridDesktop.Height - blockPanel.Height) / 2);
                blockPanel.Margin = new Thickness(leftOffset, topOffset, 0, 0);

                // Drawing is skipped when there are no blocks, which leaves an empty grey panel.
                if (this.Strip_Blocks != null && this.Strip_Blocks.Strip_Blocks.Count > 0)
                {
                    this.DrawStripBlocks(maxSize);
                }
                // Update also runs on a fresh show, so a zoomFactor left from earlier zooming
                // applies to the new panel.
                this.Update();

            }
        }

        /// <summary>
        /// Creates one CellView per StripCell, in block, row, group and cell order, and adds it to
        /// the WrapPanel. No explicit row breaks are added. Each view's width and margins come from
        /// the model, and the WrapPanel starts a new line whenever the next view no longer fits in
        /// the width from GetMaxBlockSize.
        /// </summary>
        private void DrawStripBlocks(Size original_size)
        {

            int rowHeight = 0;
            int topRowOffset = 0;
            int lowerRowOffset = 0;
            int cellWidth = 0;
            int leftCellOffset = 0;
            int rightCellOffset = 0;

            float cellWidthPixels = 0;
            float leftOffsetPixels = 0;
            float rightOffsetPixels = 0;

            float cellHeightPixels = 0;
            float topOffsetPixels = 0;
            float bottomOffsetPixels = 0;

            // Both lists are rebuilt from scratch, so their indexes stay aligned with the views
            // added below.
            this.allCells.Clear();
            this.views.Clear();

            double fontsize;
            double cellContentOrientation;
            double tempValue;
            foreach (StripBlock stripBlock in Strip_Blocks.Strip_Blocks)
            {
                foreach (StripRow stripRow in stripBlock.StripRows.StripRow_List)
                {
                    // As in GetMaxBlockSize, these are reset before parsing so a null field reads
                    // as 0 instead of the previous value; the same holds for the cell values
                    // below.
                    rowHeight = 0; topRowOffset = 0; lowerRowOffset = 0; 
                    if (stripRow.Height != null)
                    {
                        int.TryParse(stripRow.Height, out rowHeight);
                    }
                    if (stripRow.TopOffset != null)
                    {
                        int.TryParse(stripRow.TopOffset, out topRowOffset);
                    }
                    if (stripRow.BottomOffset != null)
                    {
                        int.TryParse(stripRow.BottomOffset, out lowerRowOffset);
                    }
                    // Row height and vertical offsets are converted once per row and shared by
                    // every cell in it, so all cells of a row get the same height and top and
                    // bottom margins.
                    cellHeightPixels = Helpfunctions.SizeValueToPixelValue(rowHeight);
                    topOffsetPixels = Helpfunctions.SizeValueToPixelValue(topRowOffset);
                    bottomOffsetPixels = Helpfunctions.SizeValueToPixelValue(lowerRowOffset);

                    foreach (StripCells stripCells in stripRow.StripCells_List)
                    {
                        foreach (StripCell stripCell in stripCells.StripCell_List)
                        {
                            this.allCells.Add(stripCell);

                            cellWidth = 0; leftCellOffset = 0; rightCellOffset = 0;

                            if (stripCell.Width != null)
                            {
                                int.TryParse(stripCell.Width, out cellWidth);
                            }
                            if (stripCell.LeftOffset != null)
                            {
                                int.TryParse(stripCell.LeftOffset, out leftCellOffset);
                            }
                            if (stripCell.RightOffset != null)
                            {
                                int.TryParse(stripCell.RightOffset, out rightCellOffset);
                            }
                            cellWidthPixels = Helpfunctions.SizeValueToPixelValue(cellWidth);
                            leftOffsetPixels = Helpfunctions.SizeValueToPixelValue(leftCellOffset);
                            rightOffsetPixels = Helpfunctions.SizeValueToPixelValue(rightCellOffset);
                            CellView view;
                            // The view is added to views here and to the panel at the end of the
                            // loop; both happen for every cell whatever its content.
                            this.views.Add(view = new CellView());
                            view.parent_view = parent_view;
                            view.SetCellElement(stripCell);
                            view.SetRowsElement(stripBlock.StripRows);
                            view.Width = cellWidthPixels;
                            view.Height = cellHeightPixels;
                            // The offsets become the view's margin, so horizontal offsets take up
                            // space in the WrapPanel line just like the widths summed in
                            // GetMaxBlockSize. The Original* copies keep the unzoomed values
                            // beside the current ones.
                            view.Margin = new Thickness(leftOffsetPixels, topOffsetPixels, rightOffsetPixels, bottomOffsetPixels);
                            view.OriginalLeftOffsetPixel = leftOffsetPixels;
                            view.OriginalTopOffsetPixel = topOffsetPixels;
                            view.OriginalRightOffsetPixel = rightOffsetPixels;
                            view.OriginalBottomOffsetPixel = bottomOffsetPixels;
                            view.OriginalWidth = cellWidthPixels;
                            view.OriginalHeight = cellHeightPixels;
                            // Every text box gets the "smartFont" family in bold; only the size
                            // comes from the model.
                            view.textBox.FontFamily = new FontFamily("smartFont");
                            view.textBox.FontWeight = FontWeights.Bold;

                            if (stripCell.content != null)
                            {
                                // A size from GetFontSize that is not positive leaves the text box
                                // at its default size and OriginalFontSize unset.
                                if (stripCell.content.Text_Content != null && stripCell.content.Text_Content.Font != null)
                                {
                                    fontsize = this.GetFontSize(stripCell.content.Text_Content.Font.RefersToID);
                                    if (fontsize > 0)
                                    {
                                        view.textBox.FontSize = fontsize;
                                        view.OriginalFontSize = fontsize;
                                    }
                                }
                                if (stripCell.content.Text_Content != null)
                                {
                                    view.textBox.Text = stripCell.content.Text_Content.String;

                                    // Orientation is in degrees. 0 and 180 rotate without changing
                                    // the box. 90 and 270 are swapped with each other before
                                    // rotating, and any other non-zero value is used as is. In
                                    // every case other than 0 and 180, the text box's width and
                                    // height are exchanged. Example: Orientation "90" becomes
                                    // RotateTransform(270) with the box turned on its side. An
                                    // unparsable value rotates by 0.
                                    if (stripCell.content.Orientation != null)
                                    {
                                        cellContentOrientation = 0;
                                        double.TryParse(stripCell.content.Orientation, out cellContentOrientation);
                                        if (cellContentOrientation != 0 && cellContentOrientation != 180)
                                        {
                                            if (cellContentOrientation == 270)
                                            {
                                                cellContentOrientation = 90;
                                            }
                                            else if (cellContentOrientation == 90)
                                            {
                                                cellContentOrientation = 270;
                                            }

                                            tempValue = view.textBox.Width;
                                            view.textBox.Width = view.textBox.Height;
                                            view.textBox.Height = tempValue;
                                        }
                                        view.textBox.LayoutTransform = new RotateTransform(cellContentOrientation);
                                    }
                                }

                                // A bitmap takes precedence over text. The image is decoded from
                                // the stored bytes and handed to the view, the using block then
                                // disposes it, and any text set above is cleared. The cast
                                // requires the decoded image to be a System.Drawing.Bitmap.
                                if (stripCell.content.Bitmap_Content != null)
                                {
                                    using (System.Drawing.Image image = Helpfunctions.byteArrayToImage(stripCell.content.Bitmap_Content.bits.bitmapByteArray))
                                    {
                                        view.SetImageFromDrawingImage((System.Drawing.Bitmap)image);
                                    }
                                    view.textBox.Text = "";
                                }
                            }


                            // Views are appended in traversal order, which is also their visual
                            // order in the WrapPanel.
                            blockPanel.Children.Add(view);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes MetaInfo, StripBlocks, TextAttributes and Device in that order, skipping null
        /// parts. Writing can change the model: MetaInfo stamps a missing CreationTime, and cells
        /// without content receive default content.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("LabelStrip");
            if (Meta_Info != null)
            {
                MyElement.Add(Meta_Info.GetXElement());
            }
            if (Strip_Blocks != null)
            {
                MyElement.Add(Strip_Blocks.GetXElement());
            }
            if (Text_Attributes != null)
            {
                MyElement.Add(Text_Attributes.GetXElement());
            }
            if (Device_Info != null)
            {
                MyElement.Add(Device_Info.GetXElement());
            }
            return MyElement;

        }

    }

    /// <summary>
    /// Descriptive and bookkeeping fields of a strip, all kept as strings. The field-setting
    /// constructor has no CreationTime argument, so such objects get their creation stamp the first
    /// time they are written.
    /// </summary>
    [Serializable()]
    public class MetaInfo
    {
        public string Name;
        public string Description;
        public string CustomerName;
        public string OrderNumber;
        public string CustomerNumber;
        public string PlantNumber;
        public string Creator;
        public string Auditor;
        public string CreationTime;
        public string ModificationTime;
        public string PrintTime;

        public MetaInfo(string name, string description, string customerName, string orderNumber, string customerNumber, string plantNumber, string creator, string auditor, string modificationTime, string printTime)
        {
            Name = name;
            Description = description;
            CustomerName = customerName;
            OrderNumber = orderNumber;
            CustomerNumber = customerNumber;
            PlantNumber = plantNumber;
            Creator = creator;
            Auditor = auditor;
            ModificationTime = modificationTime;
            PrintTime = printTime;
        }

        /// <summary>
        /// Parses children by name like the other model types. CreationTime is read here, so loaded
        /// documents keep their stored creation time.
        /// </summary>
        public MetaInfo(XElement RootElement)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "Name")
                {
                    Name = element.Value;
                }
                if (element.Name.ToString() == "Description")
                {
                    Description = element.Value;
                }
                if (element.Name.ToString() == "CustomerName")
                {
                    CustomerName = element.Value;
                }
                if (element.Name.ToString() == "OrderNumber")
                {
                    OrderNumber = element.Value;
                }
                if (element.Name.ToString() == "CustomerNumber")
                {
                    CustomerNumber = element.Value;
                }
                if (element.Name.ToString() == "PlantNumber")
                {
                    PlantNumber = element.Value;
                }
                if (element.Name.ToString() == "Creator")
                {
                    Creator = element.Value;
                }
                if (element.Name.ToString() == "Auditor")
                {
                    Auditor = element.Value;
                }
                if (element.Name.ToString() == "CreationTime")
                {
                    CreationTime = element.Value;
                }
                if (element.Name.ToString() == "ModificationTime")
                {
                    ModificationTime = element.Value;
                }
                if (element.Name.ToString() == "PrintTime")
                {
                    PrintTime = element.Value;
                }
            }
        }
        /// <summary>
        /// Writes the fields in declaration order, skipping nulls.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("MetaInfo");

            if (Name != null)
            {
                XElement MyFieldName = new XElement("Name");
                MyFieldName.Value = Name;
                MyElement.Add(MyFieldName);
            }
            if (Description != null)
            {
                XElement MyFieldDescription = new XElement("Description");
                MyFieldDescription.Value = Description;
                MyElement.Add(MyFieldDescription);
            }
            if (CustomerName != null)
            {
                XElement MyFieldCustomerName = new XElement("CustomerName");
                MyFieldCustomerName.Value = CustomerName;
                MyElement.Add(MyFieldCustomerName);
            }
            if (OrderNumber != null)
            {
                XElement MyFieldOrderNumber = new XElement("OrderNumber");
                MyFieldOrderNumber.Value = OrderNumber;
                MyElement.Add(MyFieldOrderNumber);
            }
            if (CustomerNumber != null)
            {
                XElement MyFieldCustomerNumber = new XElement("CustomerNumber");
                MyFieldCustomerNumber.Value = CustomerNumber;
                MyElement.Add(MyFieldCustomerNumber);
            }
            if (PlantNumber != null)
            {
                XElement MyFieldPlantNumber = new XElement("PlantNumber");
                MyFieldPlantNumber.Value = PlantNumber;
                MyElement.Add(MyFieldPlantNumber);
            }
            if (Creator != null)
            {
                XElement MyFieldCreator = new XElement("Creator");
                MyFieldCreator.Value = Creator;
                MyElement.Add(MyFieldCreator);
            }
            if (Auditor != null)
            {
                XElement MyFieldAuditor = new XElement("Auditor");
                MyFieldAuditor.Value = Auditor;
                MyElement.Add(MyFieldAuditor);
            }
            // A missing CreationTime is treated as a new document. The current time from
            // Helpfunctions.GetCurrentDateTimeString is stored in the field, so later writes reuse
            // it, and any ModificationTime is dropped so a newly stamped document carries no
            // modification time. The check runs before writing, so the stamp is also written on
            // this call.
            if (CreationTime == null)
            {
                CreationTime = Helpfunctions.GetCurrentDateTimeString();
                ModificationTime = null;
            }
            if (CreationTime != null)
            {
                XElement MyFieldCreationTime = new XElement("CreationTime");
                MyFieldCreationTime.Value = CreationTime;
                MyElement.Add(MyFieldCreationTime);
            }
            if (ModificationTime != null)
            {
                XElement MyFieldModificationTime = new XElement("ModificationTime");
                MyFieldModificationTime.Value = ModificationTime;
                MyElement.Add(MyFieldModificationTime);
            }
            if (PrintTime != null)
            {
                XElement MyFieldPrintTime = new XElement("PrintTime");
                MyFieldPrintTime.Value = PrintTime;
                MyElement.Add(MyFieldPrintTime);
            }
            return MyElement;

        }
    }

    /// <summary>
    /// One block of a strip, holding its rows; the block itself carries no size data.
    /// </summary>
    [Serializable()]
    public class StripBlock
    {
        public StripRows StripRows;

        public StripBlock(StripRows stripRows)
        {
            this.StripRows = stripRows;
        }
        /// <summary>
        /// Only the first StripRows child is used and the loop stops there. Later StripRows
        /// elements are ignored, and a block without one keeps StripRows null.
        /// </summary>
        public StripBlock(XElement RootElement)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "StripRows")
                {
                    this.StripRows = new StripRows(element);
                    break;
                }
            }
        }

        public XElement GetXElement()
        {
            XElement MyElement = new XElement("StripBlock");

            if (StripRows != null)
            {
                MyElement.Add(StripRows.GetXElement());
            }
            return MyElement;

        }
    }

    /// <summary>
    /// Ordered list of blocks plus a Distance setting. The list order is the drawing order in
    /// DrawStripBlocks and the write order in GetXElement.
    /// </summary>
    [Serializable()]
    public class StripBlocks
    {
        public string Distance;
        public List<StripBlock> Strip_Blocks;

        public StripBlocks(string distance, List<StripBlock> stripBlocks)
        {
            Distance = distance;
            Strip_Blocks = stripBlocks;
        }

        /// <summary>
        /// The list is always created here, so a parsed StripBlocks has a non-null, possibly empty
        /// Strip_Blocks even with no StripBlock children. Distance is kept as text; neither
        /// GetMaxBlockSize nor DrawStripBlocks reads it.
        /// </summary>
        public StripBlocks(XElement RootElement)
        {
            Strip_Blocks = new List<StripBlock>();
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "Distance")
                {
                    Distance = element.Value;
                }
                if (element.Name.ToString() == "StripBlock")
                {

                    this.Strip_Blocks.Add(new StripBlock(element));
                }
            }
        }

        /// <summary>
        /// Distance is written first, then each block in list order.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("StripBlocks");

            if (Distance != null)
            {
                XElement firstChild = new XElement("Distance");
                firstChild.Value = Distance;
                MyElement.Add(firstChild);
            }

            if (Strip_Blocks != null)
            {
                foreach (var item in Strip_Blocks)
                {
                    MyElement.Add(item.GetXElement());
                }
                
            }
            return MyElement;

        }


    }


    /// <summary>
    /// One cell of a row: its width and horizontal offsets as strings that default to "0", plus its
    /// Content. Clone goes through Helpfunctions.DeepCopy like LabelStrip.Clone.
    /// </summary>
    [Serializable()]
    public class StripCell: ICloneable
    {
        object ICloneable.Clone() //Clone-Methode von ICloneable.
        {
            return Clone();
        }
        public StripCell Clone()
        {
            return Helpfunctions.DeepCopy(this);
        }


        /// <summary>
        /// The "0" defaults make absent XML elements read as zero-sized. Height is neither parsed
        /// nor written by this class's XML methods; on screen a cell takes its height from its row.
        /// </summary>
        public string Width = "0";
        public string Height = "0";
        public string LeftOffset = "0";
        public string RightOffset = "0";
        public Content content;
        /// <summary>
        /// The parameterless form creates an empty Content with every setting null instead of
        /// leaving content null, so drawing code finds a Content but no payload.
        /// </summary>
        public StripCell()
        {
            content = new Content(null, null, null, null, null, null, null, null);
        }
        /// <summary>
        /// Null size arguments are replaced by "0". A null content is stored as is and is only
        /// replaced when GetXElement runs.
        /// </summary>
        public StripCell(string width, string leftOffset, string rightOffset, Content _content)
        {
            Width = width;
            LeftOffset = leftOffset;
            RightOffset = rightOffset;
            content = _content;
            if (Width == null)
            {
                Width = "0";
            }
            if (LeftOffset == null)
            {
                LeftOffset = "0";
            }
            if (RightOffset == null)
            {
                RightOffset = "0";
            }
        }

        /// <summary>
        /// Elements missing from the node keep their "0" defaults, but content stays null when
        /// there is no Content child.
        /// </summary>
        public StripCell(XElement RootElement)
        {
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "Width")
                {
                    Width = element.Value;
                }
                if (element.Name.ToString() == "LeftOffset")
                {
                    LeftOffset = element.Value;
                }
                if (element.Name.ToString() == "RightOffset")
                {
                    RightOffset = element.Value;
                }
                if (element.Name.ToString() == "Content")
                {
                    content = new Content(element);
                }
            }
        }

        /// <summary>
        /// Writes Width, LeftOffset, RightOffset, then Content. A null content is replaced, in the
        /// field as well as in the output, by text content with Middle/Center alignment, margin
        /// "0", Proportional "False", orientation "0" and an empty string. As a result every
        /// written cell has a Content element.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("StripCell");

            if (Width != null)
            {
                XElement MyFieldWidth = new XElement("Width");
                MyFieldWidth.Value = Width;
                MyElement.Add(MyFieldWidth);
            }
            if (LeftOffset != null)
            {
                XElement MyFieldLeftOffset = new XElement("LeftOffset");
                MyFieldLeftOffset.Value = LeftOffset;
                MyElement.Add(MyFieldLeftOffset);
            }
            if (RightOffset != null)
            {
                XElement MyFieldRightOffset = new XElement("RightOffset");
                MyFieldRightOffset.Value = RightOffset;
                MyElement.Add(MyFieldRightOffset);
            }
            if (content != null)
            {
                MyElement.Add(content.GetXElement());
            }
            else
            {
                content = new ralleza.Content("Text", "Middle", "Center", "0", "False", "0", null, new ralleza.TextContent("", new ralleza.TextContent_Font("0"), new ralleza.TextContent_Color("0")));
                MyElement.Add(content.GetXElement());
            }

            return MyElement;
        }
    }
    /// <summary>
    /// A group of cells laid out side by side; GetMaxBlockSize sums one group's widths to get the
    /// width of a line.
    /// </summary>
    [Serializable()]
    public class StripCells
    {
        public List<StripCell> StripCell_List;

        public StripCells(List<StripCell> stripCell_List)
        {
            StripCell_List = stripCell_List;
        }

        /// <summary>
        /// Collects the StripCell children in document order into a new list and ignores any other
        /// elements.
        /// </summary>
        public StripCells(XElement RootElement)
        {
            StripCell_List = new List<StripCell>();
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> Elements = RootElement.Elements();

            foreach (System.Xml.Linq.XElement element in Elements)
            {

                if (element.Name.ToString() == "StripCell")
                {
                    this.StripCell_List.Add(new StripCell(element));
                }
            }
        }

        /// <summary>
        /// Writes each cell in list order; a null list gives an empty StripCells element.
        /// </summary>
        public XElement GetXElement()
        {
            XElement MyElement = new XElement("StripCells");

            if (StripCell_List != null)
            {
                foreach (StripCell item in StripCell_List)
                {
                    MyElement.Add(item.GetXElement());
                }

            }
            return MyElement;

        }


    }


}
