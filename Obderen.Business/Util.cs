/*
 * Collects unrelated static helpers. They cover digit and string utilities, a Slovenian tax number
 * check, an e-mail pattern, money rounding, Unix time conversion, account-number grouping and line
 * breaking for fixed-width text. Others give Slovenian day names and letter transliteration, keep
 * a language marker file in the working directory, hash files and convert hexadecimal of any
 * length to decimal. Apart from the compiled e-mail regex and the logger, both created once for
 * the class, no state is kept between calls.
 */
using Obderen.Base;
using Obderen.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Obderen.Business
{
    public class Util
    {
        static Regex ValidEmailRegex = CreateValidEmailRegex();
        static ILog log = new Logger("Util", null, null, true);

        /// <summary>
        /// Windows shell function that tells whether a path refers to a network location, such as a
        /// UNC path.
        /// </summary>
        [DllImport("shlwapi.dll")]
        public static extern bool PathIsNetworkPath(
            string path);

        public static int Mod10(string s)
        {
            // Sums each character's offset from '0' and keeps the last digit: "1234" gives 10, so
            // 0. Non-digit characters add their raw offset, which can be negative.
            return s.Select(c => c - '0').Sum() % 10;
        }

        public static IEnumerable<string> SplitString(string str, int chunkSize)
        {
            // The chunk count is the length divided by chunkSize, rounded up, and the last chunk
            // holds the remainder: "abcdefg" with 3 yields "abc", "def" and "g".
            return Enumerable.Range(0, (str.Length + chunkSize - 1) / chunkSize)
                                .Select(i => str.Substring(i * chunkSize, Math.Min(chunkSize, str.Length - i * chunkSize)));
        }

        public static bool CheckSITaxNumber(string taxno)
        {
            // Requires exactly eight characters that parse as an int.
            if (string.IsNullOrWhiteSpace(taxno) || (taxno.Length != 8))
                return false;
            int davcna;
            if (!int.TryParse(taxno, out davcna))
                return false;

            // Weights the first seven digits from 8 down to 2 and takes 11 minus the sum mod 11.
            // For "12345679" the sum is 8+14+18+20+20+18+14 = 112, and 112 mod 11 = 2, so the
            // check digit is 9 and the number passes.
            int w = (11 - (davcna.ToString().Take(7).Select((x, i) => ((int)Char.GetNumericValue(x)) * (8 - i)).Sum()) % 11);
            // A result of 10 maps to 0. A result of 11, which occurs when the sum is divisible by
            // 11, matches no digit, so such numbers fail.
            if (w == 10) w = 0;

            // A leading zero drops the value to or below the lower bound, so it fails. That test
            // comes first, so the shorter string is never indexed at position 7.
            return davcna > 10000000 && davcna <= 99999999 && Char.GetNumericValue(davcna.ToString()[7]) == w;
        }

        static Regex CreateValidEmailRegex()
        {
            // The local part is either a quoted string or allowed characters with no leading dot,
            // no doubled dots and no dot just before '@'. The domain must start and end with a
            // letter or digit and end in a dot followed by at least two letters.
            string validEmailPattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9]"
                + @"[\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";

            return new Regex(validEmailPattern, RegexOptions.IgnoreCase);
        }

        public static bool EmailIsValid(string emailAddress)
        {
            return ValidEmailRegex.IsMatch(emailAddress);
        }

        public static DateTime GetDateTimeNow()
        {
            return DateTime.Now;
        }

        public static decimal AmountRound(decimal amount)
        {
            // Rounds half away from zero: 2.345 becomes 2.35 and -2.345 becomes -2.35, where the
            // default banker's rounding gives 2.34.
            return Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        }

        public static DateTime ConvertFromUnixTimestamp(long timestamp)
        {
            var tz = TimeZone.CurrentTimeZone;
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The seconds are added to the epoch, and the result is then converted from UTC to the
            // machine's local time zone.
            return tz.ToLocalTime(origin.AddSeconds(timestamp));
        }

        public static double ConvertToUnixTimestamp(DateTime timestamp)
        {
            // A local time is first converted to UTC with the current zone offset; the result
            // keeps fractional seconds.
            timestamp = TimeZone.CurrentTimeZone.ToUniversalTime(timestamp);
            var diff = timestamp - new DateTime(1970, 1, 1, 0, 0, 0);
            return diff.TotalSeconds;
        }

        public static string ExtractNumbers(string a)
        {
            string b = "";
            foreach (char c in a)
            {
                // Char.IsNumber also accepts non-ASCII numeric characters, not only 0 to 9.
                if (Char.IsNumber(c))
                {
                    b = b + c.ToString();
                }
            }
            return b;
        }

        public static string FormatTRRIBAN(string account)
        {
            string acc = account.Replace("-", "").Replace(" ", "").Trim();
            // After dashes and spaces are removed, input of 19 or more characters is grouped in
            // fours with the remainder last: "SI561234567890123456" becomes "SI56 1234 5678 9012
            // 3456". Shorter input comes back without separators.
            if (acc.Length >= 19)
            {
                return string.Format("{0} {1} {2} {3} {4}", acc.Substring(0, 4), acc.Substring(4, 4), acc.Substring(8, 4), acc.Substring(12, 4), acc.Substring(16));
            }
            return acc;
        }

        public static string MaxLength(string a, int maxLen)
        {
            if (a.Length <= maxLen)
                return a;
            return a.Substring(0, maxLen);
        }

        /// <summary>
        /// Splits text into lines of roughly maxLenStr characters and joins them with delimiter,
        /// where a null delimiter means Environment.NewLine. Null text is returned as null.
        /// </summary>
        public static string BreakText(string txt, int maxLenStr = 40, string delimiter = null)
        {
            var output = "";
            var strlen = 0;
            var currString = "";

            if (delimiter == null)
                delimiter = Environment.NewLine;

            if (txt == null)
                return txt;

            var parts = new List<string>();

            for (var i = 0; i < txt.Length; i++)
            {
                // CR and LF characters are never copied. Only CR followed by LF ends a line, so a
                // lone LF simply disappears.
                if (!(txt[i] == '\r' || txt[i] == '\n'))
                {
                    strlen++;
                    output += txt[i];
                    currString += txt[i];
                }

                // Newline
                if ((i + 1 < txt.Length) && (txt[i] == '\r' && txt[i + 1] == '\n'))
                {
                    parts.Add(currString);
                    strlen = 0;
                    currString = "";
                }

                // Najprej poskusimo na koncu stavka
                if (strlen > maxLenStr - 10)
                {
                    // Once the line is longer than maxLenStr - 10 (30 by default), the next space,
                    // comma, period or ideographic full stop ends it, and that character stays at
                    // the end of the finished line.
                    if (txt[i] == ' ' || txt[i] == ',' || txt[i] == '.' || txt[i] == '。')
                    {
                        parts.Add(currString);
                        strlen = 0;
                        currString = "";
                        output += "\r\n";
                    }
                }

                // Without such a character, a hard cut happens after maxLenStr + 1 characters (41
                // by default), even inside a word.
                if (strlen > maxLenStr)
                {
                    parts.Add(currString);
                    strlen = 0;
                    currString = "";
                    output += "\r\n";
                }

            }

            // Remaining text becomes the last line; text that ends right after CRLF adds no empty
            // line.
            if (strlen > 0)
            {
                parts.Add(currString);
                strlen = 0;
                currString = "";
            }

            return string.Join(delimiter, parts);
        }

        public static string StringToFilename(string s)
        {
            return s.Replace(".", "")
                    .Replace("/", "")
                    .Replace(@"\", "")
                    .Replace("?", "");
        }

        public static int GetAge(DateTime birth)
        {
            var today = DateTime.Today;

            var age = today.Year - birth.Year;

            // One year is taken off while this year's birthday is still ahead, for example for a
            // birth month later than the current month.
            if (today.Month < birth.Month || (today.Month == birth.Month && today.Day < birth.Day))
                age--;

            return age;
        }

        /// <summary>
        /// Preveri ali ni string prazen glede na minimalno dolzino stringa.
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="minLen"></param>
        /// <returns></returns>
        public static bool StringHasMinLen(string txt, int minLen)
        {
            if (string.IsNullOrWhiteSpace(txt))
                return false;

            return txt.Length >= minLen;
        }

        /// <summary>
        /// Returns fixed Slovenian day names; any value outside the seven days gives an empty
        /// string.
        /// </summary>
        public static string DayOfWeekToString(DayOfWeek day, ResourceManager LocRM)
        {
            switch (day)
            {
                case DayOfWeek.Friday:
                    return "Petek";
                case DayOfWeek.Monday:
                    return "Ponedeljek";
                case DayOfWeek.Saturday:
                    return "Sobota";
                case DayOfWeek.Sunday:
                    return "Nedelja";
                case DayOfWeek.Thursday:
                    return "Četrtek";
                case DayOfWeek.Tuesday:
                    return "Torek";
                case DayOfWeek.Wednesday:
                    return "Sreda";
                default:
                    return "";
            }
        }

        public static string CleanString(string txt)
        {
            // Replaces Slovenian and Croatian letters with ASCII forms. Because đ and Đ become two
            // letters, the string can grow.
            txt = txt.Replace("č", "c");
            txt = txt.Replace("š", "s");
            txt = txt.Replace("đ", "dz");
            txt = txt.Replace("ć", "c");
            txt = txt.Replace("ž", "z");
            txt = txt.Replace("Š", "S");
            txt = txt.Replace("Đ", "DZ");
            txt = txt.Replace("Č", "C");
            txt = txt.Replace("Ć", "C");
            txt = txt.Replace("Ž", "Z");
            return txt;
        }

        public static void CreateJTxt(string lang)
        {
            var txt = "";

            // Only sl-SI and en-US map to a language code; any other value writes an empty file.
            switch (lang)
            {
                case "sl-SI":
                    txt = "sl";
                    break;
                case "en-US":
                    txt = "en";
                    break;
                default:
                    txt = "";
                    break;
            }


            // File.CreateText overwrites j.txt in the current working directory.
            using (StreamWriter sw = File.CreateText("j.txt"))
            {
                sw.Write(txt);
                sw.Close();
            }
        }

        public static string ReadJTxt()
        {
            // Throws if j.txt does not exist in the working directory.
            return File.ReadAllText("j.txt");
        }

        /// <summary>
        /// Computes the SHA-1 hash of the specified file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static string GetSha1Hash(string filePath)
        {
            using (FileStream fs = File.OpenRead(filePath))
            {
                var bsha1 = new SHA1Managed();
                // Returns the 20-byte digest as 40 lower-case hex characters.
                return BitConverter.ToString(bsha1.ComputeHash(fs)).Replace("-", "").ToLower();
            }
        }

        // Function to convert Hex to Dec
        public static string Hex2Dec(string hex)
        {
            // To store Dec digits
            List<int> dec = new List<int> { 0 };

            // Process every hex digit
            foreach (var item in hex)
            {
                // Convert to Integer
                int val = Convert.ToInt32(item.ToString(), 16);

                // Multiply dec array
                // first by 16
                for (int i = 0; i < dec.Count; i++)
                {
                    // dec holds decimal digits with the least significant first. Each hex digit
                    // multiplies the whole number by 16 and adds itself, carrying through the
                    // list.
                    int mul = dec[i] * 16 + val;
                    dec[i] = mul % 10;
                    val = mul / 10;
                }

                // Multiply by carry
                while (val > 0)
                {
                    // Leftover carry adds new high digits. Example "1F": after '1' the list is
                    // [1]; for 'F', 1*16+15 = 31 gives digit 1 with carry 3, so the list becomes
                    // [1,3].
                    dec.Add(val % 10);
                    val /= 10;
                }
            }
            // Reversing puts the most significant digit first, so [1,3] prints "31". Empty input
            // gives "0", and a non-hex character makes Convert.ToInt32 throw.
            return new string(dec.Select(d => (char)('0' + d)).Reverse().ToArray());
        }
    }
}
