/*
 * Replaces every character that the platform forbids in a file name or a path with a caller-chosen
 * character, one for one, so the output is as long as the input; for example, a:b cleaned as a
 * file name with '_' becomes a_b on Windows.
 */
using System;
using System.IO;
using System.Text;

namespace LabelDesigner
{
    public static class PathSanitizer
    {
        private static readonly char[] invalidFilenameChars;
        private static readonly char[] invalidPathChars;

        static PathSanitizer()
        {
            invalidFilenameChars = Path.GetInvalidFileNameChars();
            invalidPathChars = Path.GetInvalidPathChars();

            // Both arrays are sorted once here because Array.BinarySearch in Sanitize only finds
            // items reliably in a sorted array.
            Array.Sort(invalidFilenameChars);
            Array.Sort(invalidPathChars);
        }

        public static string SanitizeFilename(string input, char errorChar)
        {
            return Sanitize(input, invalidFilenameChars, errorChar);
        }
        public static string SanitizePath(string input, char errorChar)
        {
            // The path set is smaller than the file-name set, so directory separators pass through
            // unchanged.
            return Sanitize(input, invalidPathChars, errorChar);
        }

        private static string Sanitize(string input, char[] invalidChars, char errorChar)
        {
            // null always sanitizes to null
            if (input == null) { return null; }
            StringBuilder result = new StringBuilder();
            foreach (char characterToTest in input)
            {
                // we binary search for the character in the invalid set. This should be lightning fast.
                if (Array.BinarySearch(invalidChars, characterToTest) >= 0)
                {
                    // we found the character in the array of invalid characters
                    result.Append(errorChar);
                }
                else
                {
                    // the character was not found in invalid, so it is valid.
                    result.Append(characterToTest);
                }
            }
            return result.ToString();
        }
    }
}
