/*
 * Measures a puzzle's elapsed time with a Stopwatch and reports it in whole seconds or as mm:ss.
 */
using System.Diagnostics;

namespace BelreMex.FormsPuzzle
{
    /// <summary>
    /// パズルの経過時間 (秒単位)
    /// </summary>
    public class TimerService
    {
        readonly Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Fractions are truncated, so 59.9 seconds reads as 59.
        /// </summary>
        public int Seconds => (int)stopwatch.Elapsed.TotalSeconds;

        public void StartTimer() => stopwatch.Start();

        public void StopTimer() => stopwatch.Stop();

        /// <summary>"mm:ss"</summary>
        public string ElapsedTimeAsMinSec() => $"{Seconds / 60:00}:{Seconds % 60:00}";
    }
}
