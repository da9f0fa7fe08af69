namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    /// <summary>
    /// Timer settings, in milliseconds.
    /// </summary>
    public class TimerOptions
    {
        /// <summary>The delay before the first tick.</summary>
        public int DueTime { get; set; }

        /// <summary>The delay between the end of a tick and the next one.</summary>
        public int Period { get; set; }
    }
}
