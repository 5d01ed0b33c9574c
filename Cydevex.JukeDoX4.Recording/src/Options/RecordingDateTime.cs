/*
 * Splits one fixed moment into zero-padded text parts, all read from a single value.
 */
using System;

namespace Cydevex.JukeDoX4.Recording.Options
{
    public sealed class RecordingDateTime
    {
        /// <summary>
        /// Defaults to local time when constructed; init-only, so parts stay consistent.
        /// </summary>
        public DateTime DateTime { get; init; } = DateTime.Now;

        public string Year => DateTime.ToString("yyyy");
        public string Month => DateTime.ToString("MM");
        public string Day => DateTime.ToString("dd");
        public string Hour => DateTime.ToString("HH");
        public string Minute => DateTime.ToString("mm");
        public string Second => DateTime.ToString("ss");
        /// <summary>
        /// Day names follow the current culture.
        /// </summary>
        public string DayOfWeek => DateTime.ToString("ddd");
        public string DayOfWeekLong => DateTime.ToString("dddd");
    }
}
