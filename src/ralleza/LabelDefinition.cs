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
                this.Format = F_FormatXAttribute.Value.ToString();
            }

            XAttribute F_EncodingXAttribute = RootElement.Attribute("Encoding");
            if (F_EncodingXAttribute != null)
            {
                this.Encoding = F_EncodingXAttribute.Value.ToString();
            }

            if (RootElement.Value != null)
            {
                System.Drawing.Bitmap TempBitmap = LabelDesigner.Helpfunctions.CreateBitmapFromDib(RootElement.Value);
                this.bitmapByteArray = LabelDesigner.Helpfunctions.imageToByteArray((System.Drawing.Image)TempBitmap);
            }
        }

        public XElement GetXElement()
        {
            List<object> AttributeList = new List<object>();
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
                xeBits.Value = LabelDesigner.DIBitmap.ConvertBitmapToDIBString((System.Drawing.Bitmap)LabelDesigner.Helpfunctions.byteArrayToImage(bitmapByteArray));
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

            foreach (RALLEZA_Color ralleza_Color in Color_List)
            {
                xeColors.Add(ralleza_Color.GetXElement());
            }

            return xeColors;

        }
    }
}
