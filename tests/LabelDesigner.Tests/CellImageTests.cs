using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Linq;
using ralleza;
using Xunit;
using ZXing;
using ZXing.Common;

namespace LabelDesigner.Tests
{
    public class CellImageTests
    {
        [Fact]
        public void ImageIsFittedIntoTheCellKeepingItsProportionsAndStored()
        {
            Bitmap picture = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(picture))
            {
                graphics.FillRectangle(Brushes.Red, 0, 0, 100, 100);
                graphics.FillRectangle(Brushes.Blue, 100, 0, 100, 100);
            }

            // As CellView.SetImageFromFile stores a picture in a 60 x 60 pixel cell.
            Bits bits = new Bits(Helpfunctions.FormatImage(picture, 60, 60));

            Bitmap stored = (Bitmap)Helpfunctions.byteArrayToImage(bits.bitmapByteArray);
            Assert.Equal(new Size(60, 60), stored.Size);
            Assert.Equal(Color.Red.ToArgb(), stored.GetPixel(10, 30).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), stored.GetPixel(50, 30).ToArgb());
            Assert.Equal(0, stored.GetPixel(30, 5).A);
            Assert.Equal(0, stored.GetPixel(30, 55).A);
        }

        [Theory]
        [InlineData(BarcodeFormat.QR_CODE, "https://example.com/labels/42")]
        [InlineData(BarcodeFormat.CODE_128, "LABEL-0042")]
        public void CodeMadeForACellStillDecodesAfterSavingAndOpening(BarcodeFormat format, string text)
        {
            // The cell size and the code's make are those of CellView.LoadQRCodeImage and LoadBarCodeImage.
            float width = 600, height = 400;
            int size = Math.Min(
                (int)Math.Round(Helpfunctions.PixelValueToSizeValue(width) / 100) / 2,
                (int)Math.Round(Helpfunctions.PixelValueToSizeValue(height) / 100) / 2);
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 1 } };
            BitMatrix matrix = new MultiFormatWriter().encode(text, format, size, size, hints);
            Bitmap code = new BarcodeWriter().Write(matrix);
            XElement saved = new Bits(Helpfunctions.FormatImage(code, width, height)).GetXElement();

            Bits opened = new Bits(saved);

            Result result = new BarcodeReader().Decode((Bitmap)Helpfunctions.byteArrayToImage(opened.bitmapByteArray));
            Assert.NotNull(result);
            Assert.Equal(format, result.BarcodeFormat);
            Assert.Equal(text, result.Text);
        }
    }
}
