using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml.Linq;
using ralleza;
using Xunit;

namespace LabelDesigner.Tests
{
    public class RallezaFileTests
    {
        private static Bitmap RedTopBlueBottom()
        {
            Bitmap bitmap = new Bitmap(4, 3, PixelFormat.Format32bppArgb);
            for (int x = 0; x < 4; x++)
            {
                bitmap.SetPixel(x, 0, Color.Red);
                bitmap.SetPixel(x, 1, Color.White);
                bitmap.SetPixel(x, 2, Color.Blue);
            }
            return bitmap;
        }

        private static string TextCell(string width, string text)
        {
            return "<StripCell><Width>" + width + "</Width><LeftOffset>1000</LeftOffset><RightOffset>0</RightOffset><Content>"
                + "<Type>Text</Type><VerticalAlign>Middle</VerticalAlign><HorizontalAlign>Center</HorizontalAlign><Margin>0</Margin><Proportional>False</Proportional><Orientation>0</Orientation>"
                + "<TextContent><String>" + text + "</String><Font RefersToID=\"0\" /><Color RefersToID=\"0\" /></TextContent></Content></StripCell>";
        }

        // LabelStripView opens a file through LabelStrip(XElement) and saves it through
        // LabelStrip.GetXElement, which read and write these four parts in this order.
        private static XElement OpenAndSave(XElement file)
        {
            return new XElement("LabelStrip",
                new MetaInfo(file.Element("MetaInfo")).GetXElement(),
                new StripBlocks(file.Element("StripBlocks")).GetXElement(),
                new TextAttributes(file.Element("TextAttributes")).GetXElement(),
                new Device(file.Element("Device")).GetXElement());
        }

        [Fact]
        public void OpenedFileIsSavedAsTheSameXmlWithTheSamePicture()
        {
            string dib = DIBitmap.ConvertBitmapToDIBString(RedTopBlueBottom());
            XElement file = XElement.Parse(
                "<LabelStrip>"
                + "<MetaInfo><Name>Shelf</Name><Creator>Test</Creator><CreationTime>2026-12-01 10:00:00</CreationTime><ModificationTime>2026-12-02 11:00:00</ModificationTime></MetaInfo>"
                + "<StripBlocks><Distance>0</Distance><StripBlock><StripRows>"
                + "<StripRow><Height>20000</Height><TopOffset>1000</TopOffset><BottomOffset>0</BottomOffset><StripCells>"
                + TextCell("30000", "Apples") + TextCell("20000", "1.99")
                + "</StripCells></StripRow>"
                + "<StripRow><Height>10000</Height><TopOffset>0</TopOffset><BottomOffset>2000</BottomOffset><StripCells>"
                + "<StripCell><Width>50000</Width><LeftOffset>1000</LeftOffset><RightOffset>0</RightOffset><Content>"
                + "<Type>Bitmap</Type><VerticalAlign>Middle</VerticalAlign><HorizontalAlign>Center</HorizontalAlign><Margin>0</Margin><Proportional>False</Proportional><Orientation>0</Orientation>"
                + "<BitmapContent><Bits Format=\"WindowsDIB\" Encoding=\"Hex\">" + dib + "</Bits></BitmapContent></Content></StripCell>"
                + "</StripCells></StripRow>"
                + "</StripRows></StripBlock></StripBlocks>"
                + "<TextAttributes><Fonts><Font ID=\"0\"><FaceName>Arial</FaceName><Height>3440</Height><Bold>1</Bold></Font></Fonts>"
                + "<Colors><Color Format=\"RGB\" ID=\"0\">000000</Color></Colors></TextAttributes>"
                + "<Device><Type>Printer</Type><DrawBorder>False</DrawBorder><DrawContent>True</DrawContent><DeviceID>7</DeviceID>"
                + "<DevMode Encoding=\"Hex\">0A0B</DevMode><DevNames Encoding=\"Hex\">0C0D</DevNames></Device>"
                + "</LabelStrip>");

            XElement saved = OpenAndSave(file);

            Assert.True(XNode.DeepEquals(file, saved), saved.ToString());
            Bitmap picture = Helpfunctions.CreateBitmapFromDib(saved.Descendants("Bits").Single().Value);
            Assert.Equal(new Size(4, 3), picture.Size);
            Assert.Equal(Color.Red.ToArgb(), picture.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), picture.GetPixel(1, 2).ToArgb());
        }

        [Fact]
        public void FontSizesOfAnOpenedFileComeFromTheCodedSizeList()
        {
            Assert.Equal(10, RALLEZA_Font_Size_List.GetRealFontSize(3440));
            Assert.Equal(12, RALLEZA_Font_Size_List.GetRealFontSize(3441));
        }

        [Fact]
        public void EmptyBitsAreReadBackAsNoPictureAndWrittenEmptyAgain()
        {
            XElement empty = XElement.Parse("<Bits Format=\"WindowsDIB\" Encoding=\"Hex\" />");

            Bits bits = new Bits(empty);

            Assert.Null(bits.bitmapByteArray);
            Assert.True(XNode.DeepEquals(empty, bits.GetXElement()));
        }

        [Fact]
        public void ContentWithNeitherPictureNorTextIsWrittenAsEmptyTextInFontAndColourZero()
        {
            XElement written = new Content("Text", "Middle", "Center", "0", "False", "0", null, null).GetXElement();

            XElement text = written.Element("TextContent");
            Assert.Equal("", text.Element("String").Value);
            Assert.Equal("0", text.Element("Font").Attribute("RefersToID").Value);
            Assert.Equal("0", text.Element("Color").Attribute("RefersToID").Value);
            Assert.Null(written.Element("BitmapContent"));
        }
    }
}
