/*
 * Times code sections in milliseconds with a stopwatch started at construction: take a tick stamp
 * with GetTimeStamp, then later pass it to GetElapsedMSFromTicks.
 */
using Sce.PlayStation.Core;
using System.Diagnostics;

namespace PSM_Pygmy_Lib
{
    public class CMTPerformance
    {
        //data memebers for performance logging
        public int miTemp1 = 0, miTemp2 = 0, miTemp3 = 0, miTemp4 = 0, miTemp5 = 0;
        public Stopwatch mpStopWatch;
        public int miTemp1R = 0, miTemp2R = 0, miTemp3R = 0, miTemp4R = 0, miTemp5R = 0;

        public CMTPerformance()
        {
            mpStopWatch = new Stopwatch();
            mpStopWatch.Start();
        }
        public int GetTimeStamp()
        {
            return (int)mpStopWatch.ElapsedTicks;
        }
        public float GetElapsedMSFromTicks(int iTicks)
        {
            int iTempDiff = (int)mpStopWatch.ElapsedTicks - iTicks;
            // Ticks become seconds through the stopwatch frequency, e.g. 5,000,000 ticks at
            // 10,000,000 per second gives 0.5 s, then 500 ms.
            float fElapsedSeconds = ((float)iTempDiff / (float)Stopwatch.Frequency);
            float fElaspedMS = 1000 * fElapsedSeconds;

            return fElaspedMS;
        }
    }
}
