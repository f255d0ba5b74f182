/*
 * Maps a coded font size to a real point size through a table of 999 entries built on the first
 * lookup. Each real size from 1 to 999 gets a coded value that grows by a repeating nine-step
 * pattern of increments. The default RALLEZA_Font_Size pair, 10 and 3440, matches the table's
 * entry for size 10.
 */
using System;
using System.Collections.Generic;

namespace ralleza
{
    [Serializable]
    public class RALLEZA_Font_Size
    {
        public int Real_font_size;
        public int Coded_font_size;

        public RALLEZA_Font_Size()
        {
            Real_font_size = 10;
            Coded_font_size = 3440;
        }
        public RALLEZA_Font_Size(int real_font_size, int coded_font_size)
        {
            Real_font_size = real_font_size;
            Coded_font_size = coded_font_size;
        }
    }

    [Serializable]
    public static class RALLEZA_Font_Size_List
    {
        /// <summary>
        /// Null until the first GetRealFontSize call fills it.
        /// </summary>
        static private List<RALLEZA_Font_Size> list;

        private static void Create_RALLEZA_Font_Size_List()
        {
            list = new List<RALLEZA_Font_Size>();
            int iStep = 1;
            int iCodedSize = 0;
            // One nine-step cycle adds 3175, so size 1 codes as 265, size 9 as 3175, and size 10,
            // which starts the next cycle, as 3440.
            for (int i = 1; i < 1000; i++)
            {
                switch (iStep)
                {
                    case 1: iCodedSize = iCodedSize + 265; break;
                    case 2: iCodedSize = iCodedSize + 529; break;
                    case 3: iCodedSize = iCodedSize + 264; break;
                    case 4: iCodedSize = iCodedSize + 265; break;
                    case 5: iCodedSize = iCodedSize + 529; break;
                    case 6: iCodedSize = iCodedSize + 265; break;
                    case 7: iCodedSize = iCodedSize + 264; break;
                    case 8: iCodedSize = iCodedSize + 529; break;
                    case 9: iCodedSize = iCodedSize + 265; break;
                    default: iCodedSize = iCodedSize + 529; break;
                }
                list.Add(new RALLEZA_Font_Size(i, iCodedSize));
                iStep++;
                if (iStep > 9)
                    iStep = 1;
            }
        }

        /// <summary>
        /// Does a linear search for an exact coded value; any value not in the table, such as 300,
        /// returns 12.
        /// </summary>
        public static int GetRealFontSize(int coded_font_size)
        {
            if (list == null)
                Create_RALLEZA_Font_Size_List();
            foreach (RALLEZA_Font_Size fontSize in list)
            {
                if (fontSize.Coded_font_size == coded_font_size)
                {
                    return fontSize.Real_font_size;
                }
            }
            return 12;
        }
    }
}
