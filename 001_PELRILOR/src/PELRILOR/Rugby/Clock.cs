namespace PELRILOR.Rugby
{
    /// <summary>
    /// A span of time given in hours, minutes and seconds (any of them may run over: 0, 0, 3725
    /// is 1 hour, 2 minutes and 5 seconds), read back split up or as a total.
    /// </summary>
    public class Clock
    {
        private readonly int totalSeconds;

        public Clock(int hours, int minutes, int seconds)
        {
            totalSeconds = (hours * 60 + minutes) * 60 + seconds;
        }

        public int TotalSeconds
        {
            get { return totalSeconds; }
        }

        public int Hours
        {
            get { return totalSeconds / 3600; }
        }

        public int Minutes
        {
            get { return totalSeconds / 60 % 60; }
        }

        public int Seconds
        {
            get { return totalSeconds % 60; }
        }
    }
}
