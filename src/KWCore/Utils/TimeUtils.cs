using System;
using UnityEngine;

namespace KWCore.Utils
{
    public static class TimeUtils
    {
        private static readonly long s_startEpochMills = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// Unix time in milliseconds, moving on with the engine's clock.
        /// </summary>
        public static long GetEpochTimeMills()
        {
            return s_startEpochMills + (long)(Time.realtimeSinceStartup * 1000);
        }
    }
}
