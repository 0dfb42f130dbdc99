/*
 * Carries a signal time decoded from a Windows file time that arrives split into two 32-bit
 * integers.
 */
using System;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    public class ElapsedEventArgs : EventArgs
    {
        private DateTime signalTime;

        public DateTime SignalTime
        {
            get
            {
                return signalTime;
            }
        }

        internal ElapsedEventArgs(int low, int high)
        {
            // Widening low through uint prevents sign extension from overwriting the high 32 bits.
            long lft = (long)(((ulong)high << 32) | ((uint)low));
            signalTime = DateTime.FromFileTime(lft);
        }
    }

}
