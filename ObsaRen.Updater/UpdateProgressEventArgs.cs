/*
 * Carries one updater report, either progress or an error, and each constructor sets Type to
 * match. The error form marks Percent as -1 and leaves TotalPercent at zero.
 */
using System;

namespace ObsaRen.Updater
{
    public class UpdateProgressEventArgs
    {
        public UpdateProgressEventArgs(int percent, int totalPercent, string msg)
        {
            Exc = null;
            Type = UpdateProgressType.Progress;
            Percent = percent;
            TotalPercent = totalPercent;
            Msg = msg;
        }
        public UpdateProgressEventArgs(string msg,Exception exc)
        {
            Exc = exc;
            Type = UpdateProgressType.Error;
            Percent = -1;
            Msg = msg;
        }

        public int Percent { get; set; }
        public int TotalPercent { get; set; }
        public string Msg { get; set; }

        public Exception Exc { get; set; }

        public UpdateProgressType Type { get; set; }

        /// <summary>
        /// Neither constructor sets Length, Read or CurrentSpeed, so they stay zero unless the
        /// sender assigns them.
        /// </summary>
        public long Length { get; set; }

        public long Read { get; set; }

        public  double CurrentSpeed{get;set;}


    }

}
