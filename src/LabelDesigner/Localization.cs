/*
 * Looks up interface texts by key in three language tables that are embedded as resource strings,
 * with English first. Each table is read line by line as text: a line's key is everything before
 * its first space or tab, and its value is the text between the line's first and last double
 * quote. getString tries the requested language, then English, and finally returns the key itself,
 * so a missing entry appears on screen as its key.
 * A line with neither a space nor a tab has no key and is skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace LabelDesigner
{
    internal static class Localization
    {
        private static List<LanguageFile> FileList;

        static Localization()
        {
            FileList = new List<LanguageFile>();
            FileList.Add(new LanguageFile("en", LabelDesigner.Properties.Resources.language_en));
            FileList.Add(new LanguageFile("de", LabelDesigner.Properties.Resources.language_de));
            FileList.Add(new LanguageFile("ru", LabelDesigner.Properties.Resources.language_ru));
        }

        public static string getString(string pattern, string languageCode)
        {
            string line = string.Empty;
            string sDefaultFile = FileList[0].lFile;
            string sFile = FileList[0].lFile;
            // An unknown or null language code leaves sFile on the English table, so the first
            // pass and the fallback then read the same text.
            List<LanguageFile> list = FileList.Where(file => file.lCode == languageCode).ToList();
            if (list.Count > 0)
            {
                sFile = list[0].lFile;
            }

            // Any exception while scanning ends this pass and moves on to the English fallback.
            try
            {
                StringReader sf = new StringReader(sFile);
                while ((line = sf.ReadLine()) != null)
                {
                    int index = line.Replace('\t', ' ').IndexOf(' ');
                    if (index < 0) continue;
                    string key = line.Substring(0, index);
                    if (key.Equals(pattern))
                    {
                        int i = line.IndexOf('"');
                        int j = line.LastIndexOf('"');
                        // i is incremented before j - i is evaluated, so both quotes are dropped:
                        // for the line OK "Yes" the quotes sit at 3 and 7, giving Substring(4, 3),
                        // which is Yes.
                        return line.Substring(++i, j - i);
                    }
                }
            }
            catch
            {
            }

            try
            {
                StringReader sf = new StringReader(sDefaultFile);
                while ((line = sf.ReadLine()) != null)
                {
                    int index = line.Replace('\t', ' ').IndexOf(' ');
                    if (index < 0) continue;
                    string key = line.Substring(0, index);
                    if (key.Equals(pattern))
                    {
                        int i = line.IndexOf('"');
                        int j = line.LastIndexOf('"');
                        return line.Substring(++i, j - i);
                    }
                }

            }
            catch
            {
            }
            return pattern;            
        }

        /// <summary>
        /// Searches only the English table and matches any line that contains the pattern anywhere,
        /// not just as its key; if no line matches, the loop ends with line null and that is
        /// returned.
        /// </summary>
        private static string getDefaultString(string pattern)
        {
            string line = string.Empty;
            string sFile = FileList[0].lFile;

            try
            {
                StringReader sf = new StringReader(sFile);
                while ((line = sf.ReadLine()) != null)
                {
                    if (line.Trim().Contains(pattern))
                    {
                        int i = line.IndexOf('"');
                        int j = line.LastIndexOf('"');
                        return line.Substring(++i, j - i);
                    }
                }

            }
            catch (Exception e)
            {
                System.Console.WriteLine("The file could not be read:");
                System.Console.WriteLine(e.Message);
            }
            return line;
        }

        private class LanguageFile
        {
            public string lCode;
            public string lFile;

            public LanguageFile(string languageCode, string languageFile)
            {
                lCode = languageCode;
                lFile = languageFile;
            }
        }
    }
}
