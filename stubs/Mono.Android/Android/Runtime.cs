// Stand-in: what a real device would do that can't be seen here (sound, torch, started intents,
// toasts, speech) is reported as a line, which the device stand-in shows on its screen.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public static class DeviceEffects
    {
        static readonly List<string> lines = new List<string>();

        public static event Action<string> Reported;

        public static void Report(string line)
        {
            lock (lines)
            {
                lines.Add(line);
            }
            Reported?.Invoke(line);
        }

        /// <summary>The lines reported since the last call.</summary>
        public static List<string> Take()
        {
            lock (lines)
            {
                var taken = new List<string>(lines);
                lines.Clear();
                return taken;
            }
        }
    }
}
