/*
 * Holds a titled import message and tracks its progress, where each read of Counter advances the
 * count that Progress turns into a percentage of Total.
 */
using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    public class CLS_ImportMessage
    {
        public string Title { get; set; }
        public string Content { get; set; }
        private int _Counter = 1;
        public int Counter
        {
            // Returns the current value, then increments it.
            get { return _Counter++; }
            set { _Counter = value; }
        }

        public int Total { get; set; }

        private int _Progress;
        public int Progress
        {
            get
            {
                // Rounds the counter as a percentage of Total, e.g. counter 3 with Total 8 gives
                // 37.5, rounded to 38.
                _Progress = (int)Math.Round(Convert.ToDouble(_Counter * 100) / Total);
                return _Progress;
            }
            set { _Progress = value; }
        }
    }
}
