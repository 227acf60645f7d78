/*
 * Pulls a decimal version number out of descriptive text, and maps a flag to an OK or FAIL word.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace DalraNo
{
    class Helpers
    {
        /// <summary>
        /// Matches digits, a dot and more digits, but only where no digit or dot comes just before,
        /// so a dotted version yields only its first two parts.
        /// </summary>
        private static readonly Regex rxDigits = new Regex(@"(?<![\d.])\d+\.\d+");

        /// <summary>
        /// Iterates over all matches and returns a string
        /// of all found digits in the same order as read
        /// from the original string.
        /// </summary>
        private static string CleanStringOfNonDigits(Regex expres, string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            var sb = new StringBuilder();
            for (var match = expres.Match(s); match.Success; match = match.NextMatch())
            {
                sb.Append(match.Value);
            }

            return sb.ToString();
        }

        // P3D v4.5.12.14796 ::: 4.5, 
        // FSX Steam Edition 10.0.61637.0 ::: 10.0,
        // P3D v4.5.13.16688
        public static double ParseVersionString(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // Example: "v4.5.12.14796" yields "4.5" and parses to 4.5. Text with two separate
                // decimals has them joined into something like "1.23.4", which fails to parse and
                // gives 0.0.
                string clean = CleanStringOfNonDigits(rxDigits, input);
                double result = 0.0;
                bool parsed = double.TryParse(clean.Replace(',','.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result);

                if (parsed)
                    return result;
            }
            // Null, empty or unparsable input all give 0.0.
            return 0.0;
        }

        public static string boolToString(bool input)
        {
            if (input)
                return "OK";
            return "FAIL";
        }
    }
}
