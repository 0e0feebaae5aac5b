/*
 * Wraps a Stopwatch with a started flag. Time is null until Start and after Clear, pausing stops
 * the count, and resuming continues it only once Start has run and Clear has not.
 */
using System;
using System.Diagnostics;

namespace MorseCode.Services.Learning
{
    /// <summary>
    /// Measures the time of an activity; the time while paused is not counted.
    /// </summary>
    public class ActivityStopwatch
    {
        private readonly Stopwatch stopwatch = new Stopwatch();
        private bool isStarted;

        public TimeSpan? Time => isStarted ? stopwatch.Elapsed : (TimeSpan?)null;

        public void Start()
        {
            isStarted = true;
            // Restart drops any time left from an earlier run.
            stopwatch.Restart();
        }

        public void Clear()
        {
            isStarted = false;
            stopwatch.Reset();
        }

        public void PauseStopwatch()
        {
            stopwatch.Stop();
        }

        public void ResumeStopwatch()
        {
            // The flag keeps a resume before Start or after Clear from counting time.
            if (isStarted)
            {
                stopwatch.Start();
            }
        }
    }
}
