/*
 * Runs one shared countdown on a static BackgroundWorker and reports its end through a completion
 * handler the caller supplies. StartTimoutTimer stops any running count, unhooks the previous
 * handler, hooks the new one and starts timeOutBgWorker_DoWork. CancelTimeOutBgWorker unhooks the
 * handler before cancelling, so a cancel does not reach it.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace TradeClient.Utils
{
    public class TimeOutBgWorker
    {
        RunWorkerCompletedEventHandler _completedHandler;

        public static BackgroundWorker timeOutBgWorker = new BackgroundWorker();

        private static TimeOutBgWorker _getInstance = null;

        private TimeOutBgWorker()
        { 

        }

        public static TimeOutBgWorker GetInstance
        {
            get 
            {
                if (_getInstance == null)
                {
                    _getInstance = new TimeOutBgWorker();
                }
                return _getInstance;
            }
        }

        /// <summary>
        /// Only the newest handler stays attached, so each call supersedes the last and the old
        /// count's completion is not reported.
        /// </summary>
        public void StartTimoutTimer(RunWorkerCompletedEventHandler timeOutBgWorker_RunWorkerCompleted)
        {
            try
            {
                if (timeOutBgWorker.IsBusy)
                {
                    timeOutBgWorker.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                CCLog.Error(ex.ToString());
            }

            if (_completedHandler != null)
            {
                timeOutBgWorker.RunWorkerCompleted -= _completedHandler;
            }

            // The cancelled countdown ends on its own worker; the new one counts on a fresh worker.
            if (timeOutBgWorker.IsBusy)
            {
                timeOutBgWorker = new BackgroundWorker();
            }

            if (!timeOutBgWorker.IsBusy)
            {
                _completedHandler = timeOutBgWorker_RunWorkerCompleted;
                timeOutBgWorker.RunWorkerCompleted += _completedHandler;

                timeOutBgWorker.WorkerSupportsCancellation = true;
                // Removing before adding keeps a reused worker from running the loop twice, since
                // delegates for the same method and instance compare equal.
                timeOutBgWorker.DoWork -= new DoWorkEventHandler(timeOutBgWorker_DoWork);
                timeOutBgWorker.DoWork += new DoWorkEventHandler(timeOutBgWorker_DoWork);
                timeOutBgWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Counts whole seconds with one-second sleeps. A cancel sets e.Cancel, so the handler sees
        /// Cancelled true; reaching the limit returns without setting it, so the handler sees a
        /// normal completion.
        /// </summary>
        public void timeOutBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            int second = 0;
            while (!e.Cancel)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Fires once second exceeds the limit: with TIMEOUT 30 that is after 31 sleeps,
                // about 31 seconds.
                if (second > IPRConfig.TIMEOUT)
                {
                    worker.CancelAsync();
                    return;
                }
                second++;

                Thread.Sleep(1000);
            }
        }

        //取消计时器
        public void CancelTimeOutBgWorker()
        {
            if (timeOutBgWorker.IsBusy)
            {
                if (_completedHandler != null)
                {
                    timeOutBgWorker.RunWorkerCompleted -= _completedHandler;
                }
                timeOutBgWorker.CancelAsync();
            }
        }
    }
}
