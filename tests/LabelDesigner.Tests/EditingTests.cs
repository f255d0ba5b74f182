using System.Xml.Linq;
using ralleza;
using Xunit;

namespace LabelDesigner.Tests
{
    public class EditingTests
    {
        private static StripRows TwoCellRow()
        {
            return new StripRows(XElement.Parse(
                "<StripRows><StripRow><Height>20000</Height><TopOffset>0</TopOffset><BottomOffset>0</BottomOffset><StripCells>"
                + "<StripCell><Width>20000</Width><LeftOffset>1000</LeftOffset><RightOffset>0</RightOffset><Content><Type>Text</Type><TextContent><String>A</String></TextContent></Content></StripCell>"
                + "<StripCell><Width>30000</Width><LeftOffset>0</LeftOffset><RightOffset>2000</RightOffset><Content><Type>Text</Type><TextContent><String>B</String></TextContent></Content></StripCell>"
                + "</StripCells></StripRow></StripRows>"));
        }

        [Fact]
        public void SplitCopiesAreIndependentAndTheRowWidthSumsItsCells()
        {
            StripRow row = TwoCellRow().StripRow_List[0];
            StripCell cell = row.StripCells_List[0].StripCell_List[0];

            StripCell cellCopy = cell.Clone();
            cellCopy.Width = "10000";
            cellCopy.content.Text_Content.String = "changed";
            StripRow rowCopy = row.Clone();
            rowCopy.Height = "10000";
            rowCopy.StripCells_List[0].StripCell_List[1].Width = "1";

            Assert.Equal("20000", cell.Width);
            Assert.Equal("A", cell.content.Text_Content.String);
            Assert.Equal("20000", row.Height);
            Assert.Equal(50000, row.GetFullWidth());
            Assert.Equal(20001, rowCopy.GetFullWidth());
        }

        [Fact]
        public void UndoAndRedoWalkTheSnapshotsAndANewChangeDropsTheRedoStates()
        {
            XElement a = new XElement("A"), b = new XElement("B"), c = new XElement("C"), d = new XElement("D");
            UndoManagerLabelStrip undo = new UndoManagerLabelStrip();
            undo.Add(a);
            undo.Add(b);
            undo.Add(c);

            Assert.Same(b, undo.Undo());
            Assert.Same(a, undo.Undo());
            Assert.Null(undo.Undo());
            Assert.Same(b, undo.Redo());

            undo.Add(d);

            Assert.Null(undo.Redo());
            Assert.Equal(new[] { a, b, d }, undo.list);
            Assert.Same(b, undo.Undo());
        }
    }
}
