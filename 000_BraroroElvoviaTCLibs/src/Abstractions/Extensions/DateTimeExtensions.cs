using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Extensions
{
    /// <summary>
    /// Date and time conversions.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>Converts Unix seconds to a UTC date and time.</summary>
        public static DateTime UnixTimeToDateTime(this long unixTime)
            => DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
    }
}
