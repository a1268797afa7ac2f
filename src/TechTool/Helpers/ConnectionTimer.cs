/*
 * Counts down a reloadable number of ticks and keeps a connected flag, while a timer runs the
 * caller's callback once a second.
 */
using System.Threading;

namespace TechTool.Helpers
{
    public class ConnectionTimer
    {
        Timer mTimer;

        public ConnectionTimer(TimerCallback timerCallback)
        {
            // Due time 0 and period 1000 ms make the callback run at once and then about every
            // second.
            mTimer = new Timer(timerCallback, null, 0, 1000);
            mTimer_count = 10;
        }

        int mTimer_count;

        public void SetConnectedWait(int sec)
        {
            mConnected = true;
            mTimer_count = sec;
        }

        public void SetNotConnectedWait(int sec)
        {
            mConnected = false;
            mTimer_count = sec;
        }

        bool mConnected = true;
        public bool IfConnected => mConnected;


        public bool IfTimeout()
        {
            // The count starts at 10, so the tenth call brings it to 0 and returns true.
            mTimer_count--;
            return mTimer_count <= 0;
        }

        public void Close()
        {
            if (mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
        }
    }
}
