// Stands in for the ASCOM Platform's Util class: the angle and time conversions and the wait that the driver calls.
namespace ASCOM.Utilities
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    public class Util
    {
        public void WaitForMilliseconds(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Reads a sign, then degrees, minutes and seconds, whatever separators stand between them:
        /// "-12*30'36" gives -12.51.
        /// </summary>
        public double DMSToDegrees(string dms)
        {
            string text = dms.Trim();
            double value = 0;
            double scale = 1;
            foreach (Match number in Regex.Matches(text, @"\d+(\.\d+)?"))
            {
                value += double.Parse(number.Value, CultureInfo.InvariantCulture) / scale;
                scale *= 60;
            }
            return text.StartsWith("-") ? -value : value;
        }

        public double HMSToHours(string hms)
        {
            return DMSToDegrees(hms);
        }

        public string DegreesToDM(double degrees, string degreesDelimiter, string minutesDelimiter, int minutesDecimalPlaces)
        {
            return Sexagesimal(degrees, minutesDecimalPlaces, degreesDelimiter, minutesDelimiter);
        }

        public string DegreesToDMS(double degrees, string degreesDelimiter, string minutesDelimiter, string secondsDelimiter, int secondsDecimalPlaces)
        {
            return Sexagesimal(degrees, secondsDecimalPlaces, degreesDelimiter, minutesDelimiter, secondsDelimiter);
        }

        public string HoursToHMS(double hours, string hoursDelimiter, string minutesDelimiter, string secondsDelimiter, int secondsDecimalPlaces)
        {
            return Sexagesimal(hours, secondsDecimalPlaces, hoursDelimiter, minutesDelimiter, secondsDelimiter);
        }

        /// <summary>
        /// One field per delimiter, each of at least two digits; the last is rounded to the given
        /// decimal places and carries into the fields before it. Only negative values get a sign.
        /// </summary>
        private static string Sexagesimal(double value, int decimalPlaces, params string[] delimiters)
        {
            double unit = Math.Pow(60, delimiters.Length - 1);
            double rest = Math.Round(Math.Abs(value) * unit, decimalPlaces);
            var text = new StringBuilder(value < 0 ? "-" : "");
            foreach (string delimiter in delimiters)
            {
                bool last = unit == 1;
                double field = last ? rest : Math.Floor(rest / unit);
                rest -= field * unit;
                unit /= 60;
                string format = last && decimalPlaces > 0 ? "00." + new string('0', decimalPlaces) : "00";
                text.Append(field.ToString(format, CultureInfo.InvariantCulture)).Append(delimiter);
            }
            return text.ToString();
        }
    }
}
