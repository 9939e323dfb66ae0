using System.Globalization;
using System.Linq;

namespace myvehicles.Model
{
    /// <summary>
    /// Small helpers of the dealer booking screens.
    /// </summary>
    public static class VellaLio
    {
        public static class _Async
        {
            /// <summary>
            /// Lets the caller continue later, after work already queued on its thread.
            /// </summary>
            public static async System.Threading.Tasks.Task Task()
            {
                await System.Threading.Tasks.Task.Yield();
            }
        }

        public static class _String
        {
            static readonly NumberFormatInfo dinhDang = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalDigits = 0 };

            /// <summary>
            /// Groups the digits of a whole number with ".", e.g. "12500" or "12.500" give "12.500".
            /// Text without digits gives "0".
            /// </summary>
            public static string NumberFormat(string so)
            {
                var chuSo = new string((so ?? "").Where(char.IsDigit).ToArray());
                if (chuSo.Length == 0)
                {
                    return "0";
                }

                return decimal.Parse(chuSo, CultureInfo.InvariantCulture).ToString("N0", dinhDang);
            }
        }
    }
}
