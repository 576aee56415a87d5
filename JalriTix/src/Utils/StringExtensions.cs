using System.Linq;

namespace JalriTix.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text without white space and dots, e.g. "Pipe. Fabrication" gives "PipeFabrication".
        /// </summary>
        public static string RemoveWhitespaceAndDots(this string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c) && c != '.').ToArray());
        }
    }
}
