namespace EETCli.Library
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public static class EetUtil
    {
        /// <summary>
        /// Vrací předanou hodnotu zaokrouhlenou na dvě desetinná místa.
        /// </summary>
        public static decimal FormatMoney(decimal value)
        {
            // Multiplying by 1.00m forces a scale of at least two, so 5 becomes 5.00. Round uses
            // banker's rounding: 2.345 gives 2.34, 2.355 gives 2.36.
            return Decimal.Round(1.00m * value, 2);
        }

        /// <summary>
        /// Vrací předanou hodnotu jako text se dvěma desetinnými místy ve formátu aktuálního národního prostředí.
        /// </summary>
        public static string GetMoneyAsText(decimal value)
        {
            // Uses the current culture, so the separator may be a comma: 1234.5 gives "1234,50"
            // under cs-CZ.
            return value.ToString("0.00");
        }

        public static string ConcatText(string[] text)
        {
            return ConcatText(text, String.Empty);
        }

        public static string ConcatText(string[] text, string separator)
        {
            // Null gives null, while an empty array gives an empty string.
            if (text == null)
            {
                return null;
            }

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (i != 0)
                {
                    result.Append(separator);
                }

                result.Append(text[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Vrací předané datum jako text ve formátu ISO 8601 s časovou zónou.
        /// </summary>
        public static string GetDateAsText(DateTime date)
        {
            // K writes an offset for Local kinds, "Z" for Utc and nothing for Unspecified. No
            // fraction is written, so milliseconds are dropped.
            return date.ToString("yyyy-MM-ddTHH:mm:ssK");
        }

        /// <summary>
        /// Vrací předanou hodnotu zaokrouhlenou na dvě desetinná místa s dodaným formátěm anglického národního prostředí.
        /// </summary>
        public static string GetMoneyAsTextInEnFormat(decimal value)
        {
            // Fixed en-US culture always gives a period, e.g. "1234.50".
            return value.ToString("0.00", CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Převod do lokálního datumu a ořezáním milisekund.
        /// </summary>
        public static DateTime FormatDate(DateTime date)
        {
            // The round trip through text drops milliseconds. Parse then applies any offset, and
            // the result is converted to local time.
            return TimeZoneInfo.ConvertTime(DateTime.Parse(GetDateAsText(date)), TimeZoneInfo.Local);
        }
    }
}
