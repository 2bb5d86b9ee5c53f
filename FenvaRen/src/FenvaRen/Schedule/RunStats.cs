/*
 * Serializable record of one run: start time, end time and integer result.
 */
using System;

namespace FenvaRen.Schedule
{
    [Serializable]
    public struct RunStats
    {
        public DateTime started;
        public DateTime ended;
        public int result;
    }
}
