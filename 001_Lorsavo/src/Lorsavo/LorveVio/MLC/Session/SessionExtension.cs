using System;

namespace Lorsavo.LorveVio.MLC.Session
{
    /// <summary>
    /// Converts session times to and from milliseconds since the Unix epoch (UTC).
    /// </summary>
    public static class SessionExtension
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ConvertUTCDateToUnixMilliseconds(DateTime date)
        {
            return (long)(date.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        public static DateTime ConvertUnixMillisecondsToDate(long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds);
        }
    }
}
