using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LabelDesigner.Properties;
using ralleza;
using Xunit;

namespace LabelDesigner.Tests
{
    public class LabelDimensionTests
    {
        [Fact]
        public void TemplatesListTheCustomLabelFromTheSettingsAndTheShippedTemplateFile()
        {
            Settings.Default.CL_Width = 70;
            Settings.Default.CL_Height = 35.5f;
            Settings.Default.CL_Count = 3;
            Settings.Default.CL_Between = 2.5f;

            List<LabelDefinition> templates = new LabelTemplates().labelDefinition;

            LabelDefinition custom = templates[0];
            Assert.True(custom.CustomLabel);
            Assert.Equal(new object[] { 70f, 35.5f, 1, 3, 2.5f }, new object[] { custom.LabelWidth, custom.LabelHeight, custom.RowCount, custom.LabelCount, custom.DistanceBetween });
            Assert.True(string.IsNullOrEmpty(custom.FilePath));
            LabelDefinition shipped = templates.Single(definition => definition.Name == "Label_50x25");
            Assert.False(shipped.CustomLabel);
            Assert.True(File.Exists(shipped.FilePath));
            Assert.Equal(".ralleza", Path.GetExtension(shipped.FilePath));
        }

        [Fact]
        public void DimensionsBecomeRowsAndCellsInMicrometres()
        {
            // As LabelStripView.LabelDefinitionToLabelStrip builds it: the bottom distance is also
            // the last row's, the first-row and last-row distances come from the chosen template.
            LabelDefinition definition = new LabelDefinition(50.5f, 30, 2, 3, 1, 2, 2, 4, 3, 5, 0.5f, 1.5f, "", "", true);
            List<StripBlock> blocks = new List<StripBlock> { new StripBlock(definition.LabelDefinitionToStripBlock().StripRows) };
            XElement labelStrip = XElement.Parse(Helpfunctions.ByteArrayToString(Resources.Template_empty));
            labelStrip.Add(new StripBlocks("0", blocks).GetXElement());

            List<XElement> rows = labelStrip.Descendants("StripRow").ToList();
            Assert.Equal(new[] { "30000", "30000" }, rows.Select(row => row.Element("Height").Value));
            Assert.Equal(new[] { "1500", "1000" }, rows.Select(row => row.Element("TopOffset").Value));
            Assert.Equal(new[] { "2000", "3500" }, rows.Select(row => row.Element("BottomOffset").Value));
            foreach (XElement row in rows)
            {
                List<XElement> cells = row.Descendants("StripCell").ToList();
                Assert.Equal(new[] { "50500", "50500", "50500" }, cells.Select(cell => cell.Element("Width").Value));
                Assert.Equal(new[] { "4000", "3000", "3000" }, cells.Select(cell => cell.Element("LeftOffset").Value));
                Assert.Equal(new[] { "0", "0", "5000" }, cells.Select(cell => cell.Element("RightOffset").Value));
            }

            // New cells refer to font and colour 0, which the empty label strip holds.
            TextAttributes attributes = new TextAttributes(labelStrip.Element("TextAttributes"));
            string fontID = labelStrip.Descendants("StripCell").First().Descendants("Font").Single().Attribute("RefersToID").Value;
            Assert.Contains(attributes.fonts.Font_List, font => font.ID == fontID);
            Assert.Contains(attributes.colors.Color_List, color => color.ID == "0");
            Assert.NotNull(labelStrip.Element("MetaInfo").Element("CreationTime"));
        }
    }
}
