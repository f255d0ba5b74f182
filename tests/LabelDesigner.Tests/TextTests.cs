/*
 * Tests check three things. Interface text lookup falls back from the requested language to
 * English, then to the key itself. The German and Russian tables list the same keys as English.
 * Sanitizing a label name for a file name replaces forbidden characters one for one.
 */
using System.IO;
using System.Linq;
using LabelDesigner.Properties;
using Xunit;

namespace LabelDesigner.Tests
{
    public class TextTests
    {
        [Fact]
        public void InterfaceTextsComeInTheLanguageThenInEnglishThenAsTheKey()
        {
            Assert.Equal("Abbrechen", Localization.getString("CANCEL", "de"));
            Assert.Equal("Cancel", Localization.getString("CANCEL", "fr"));
            Assert.Equal("NO_SUCH_KEY", Localization.getString("NO_SUCH_KEY", "de"));
        }

        [Fact]
        public void EveryLanguageTableHoldsEveryEnglishKey()
        {
            // A key is the first space-separated word of each non-empty line.
            string[] keys = Resources.language_en.Split('\n').Where(line => line.Length > 0).Select(line => line.Split(' ')[0]).ToArray();

            foreach (string table in new[] { Resources.language_de, Resources.language_ru })
            {
                // Sequence equality also checks order, so every table must list its keys in the
                // English order.
                Assert.Equal(keys, table.Split('\n').Where(line => line.Length > 0).Select(line => line.Split(' ')[0]));
            }
        }

        [Fact]
        public void SaveFileNameOfALabelHoldsNoCharacterAFileNameMayNot()
        {
            string name = "Shelf 50/30 mm";

            string fileName = PathSanitizer.SanitizeFilename(name, ' ');

            Assert.Equal(name.Length, fileName.Length);
            // The '/' becomes the given replacement ' ', which keeps the length unchanged.
            Assert.Equal("Shelf 50 30 mm", fileName);
            Assert.Equal(-1, fileName.IndexOfAny(Path.GetInvalidFileNameChars()));
        }
    }
}
