using System.Text.RegularExpressions;

namespace NavisworksShipWeight
{
    sealed partial class Util {
        public static bool ValidLogFile = false;
        public static string LogFile = "";
        public static string NavisworksFile = "";

        /// <summary>
        /// The number at the start of the text, a comma read as a decimal point: "12,5 kg" gives
        /// 12.5. The default when the text does not start with a number, or is null.
        /// </summary>
        public static double GetNum(string s, double @default)
        {
            if (s == null){
                return @default;
            }
            Match number = Regex.Match(Util.CommaToDot(s), @"^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
            if (!number.Success)
            {
                return @default;
            }
            return ConvertToDouble(number.Value.Trim(), @default);
        }
    }
}
