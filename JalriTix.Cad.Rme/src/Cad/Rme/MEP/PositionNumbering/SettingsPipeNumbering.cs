using System;

namespace JalriTix.Cad.Rme.MEP.PositionNumbering
{
    /// <summary>
    /// The position-numbering choices of the session, so the dialog opens with the last ones.
    /// </summary>
    public sealed class SettingsPipeNumbering
    {
        private static readonly Lazy<SettingsPipeNumbering> lazy = new Lazy<SettingsPipeNumbering>(() => new SettingsPipeNumbering());

        public static SettingsPipeNumbering Instance { get { return lazy.Value; } }

        private SettingsPipeNumbering()
        {
        }

        /// <summary>
        /// The number's pattern: "{0}" stands for the running number (e.g. "R-{0:000}"); without it the number is
        /// appended.
        /// </summary>
        public string PrefixPattern { get; set; }

        /// <summary>
        /// Put before the number, "{0}" standing for the pipe's level name (e.g. "{0}-"); empty: no level prefix.
        /// </summary>
        public string LevelPrefix { get; set; }

        /// <summary>
        /// True: the pipes of one connected run share a number; false: every pipe gets its own.
        /// </summary>
        public bool PipeRun { get; set; }

        /// <summary>
        /// The parameter the number goes to when Ischecked; otherwise it goes to the Mark.
        /// </summary>
        public string OwnParameter { get; set; }

        public bool Ischecked { get; set; }
    }
}
