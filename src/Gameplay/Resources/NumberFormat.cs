/*
 * Formats numbers as short labels with K or M suffixes and at most one decimal, using the
 * invariant culture. CompactRate adds a sign and a per-second suffix.
 */
using System;
using System.Globalization;

namespace LORMEVIA.Gameplay.Resources
{
    public static class NumberFormat
    {
        public static string Compact(float value)
        {
            float absolute = Math.Abs(value);
            if (absolute >= 1_000_000f)
            {
                // The "0.#" format drops a trailing zero decimal; e.g. 1,200,000 gives "1.2M" and
                // 2,000,000 gives "2M".
                return (value / 1_000_000f).ToString("0.#", CultureInfo.InvariantCulture) + "M";
            }
            if (absolute >= 1_000f)
            {
                return (value / 1_000f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
            }
            // Rounding happens after the threshold check, so 999.6 prints as "1000" and not "1K".
            return value.ToString("0", CultureInfo.InvariantCulture);
        }

        public static string CompactRate(float perSecond)
        {
            // Zero gets a "+" sign.
            string sign = perSecond >= 0f ? "+" : "-";
            return sign + Compact(Math.Abs(perSecond)) + "/с";
        }
    }
}
